<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.PaymentScreen" %>
<div class="payment-screen">
    Documents total: <asp:Label ID="lblOriginalBalance" runat="server" /><br />
    Amount to pay by card: <asp:Label ID="lblBalance" runat="server" />
</div>
