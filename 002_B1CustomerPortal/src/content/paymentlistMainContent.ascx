<%@ Control Language="C#" Inherits="B1CustomerPortal.content.paymentlistMainContent" %>
<asp:Literal ID="ltlPaymentListMain" runat="server" Text="Select the documents to pay." />
