<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.RecentActivity" %>
<b1:B1DataSource ID="OrderData" runat="server" URI="/query/CP{0}/RecentActivity.aspx?format=dataset&[@CARDCODE]"
    UserProfileXpathParameter="CARDCODE='BOM/BO/BusinessPartners/row/CardCode'" />
<div class="recent-activity">
    <h3>Orders</h3><dx:ASPxGridView ID="orderGrid" runat="server" AutoGenerateColumns="true" />
    <h3>Invoices</h3><dx:ASPxGridView ID="invoiceGrid" runat="server" AutoGenerateColumns="true" />
    <h3>Payments</h3><dx:ASPxGridView ID="paymentGrid" runat="server" AutoGenerateColumns="true" />
    <h3>Deliveries</h3><dx:ASPxGridView ID="deliveryGrid" runat="server" AutoGenerateColumns="true" />
    <h3>Credits</h3><dx:ASPxGridView ID="creditsGrid" runat="server" AutoGenerateColumns="true" />
    <h3>Quotes</h3><dx:ASPxGridView ID="quoteGrid" runat="server" AutoGenerateColumns="true" />
    <asp:PlaceHolder ID="placeHolderEquipmentGrid" runat="server" />
</div>
