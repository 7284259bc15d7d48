<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.ACHPaymentScreen" %>
<div class="ach-payment-screen">
    Amount to pay by bank transfer: <asp:Label ID="lblBalance" runat="server" />
</div>
