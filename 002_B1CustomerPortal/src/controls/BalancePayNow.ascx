<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.BalancePayNow" %>
<b1:B1DataSource ID="GlanceData" runat="server" URI="/query/CP/AccountBalance.aspx?format=dataset&[@CARDCODE]"
    UserProfileXpathParameter="CARDCODE='BOM/BO/BusinessPartners/row/CardCode'" />
<div class="balance">
    <asp:Literal ID="ltlBalance" runat="server" Text="Balance due: " />
    <asp:Literal ID="ltlBalanceAmount" runat="server" Text="-" />
    <asp:HyperLink ID="hlPayNow" runat="server" NavigateUrl="~/payment/paymentlist" Text="Pay now" />
</div>
