<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.OrderPadButtons" %>
<div class="order-pad-buttons">
    <b1:B1SecurityPanel ID="spOrderPadButtons" runat="server">
        <asp:Panel ID="placeOrderButton" runat="server">
            <asp:HyperLink ID="hlPlaceOrder10" runat="server" NavigateUrl="~/orderpad10/order" Text="Place order" Visible="false" />
            <asp:HyperLink ID="hlPlaceOrder" runat="server" NavigateUrl="~/OrderPad.aspx" Text="Place order" />
        </asp:Panel>
    </b1:B1SecurityPanel>
    <b1:B1SecurityPanel ID="spQuotePadButtons" runat="server">
        <asp:Panel ID="placeQuoteButton" runat="server">
            <asp:HyperLink ID="hlCreateQuote10" runat="server" NavigateUrl="~/orderpad10/quote" Text="Create quote" Visible="false" />
            <asp:HyperLink ID="hlCreateQuote" runat="server" NavigateUrl="~/QuotePad.aspx" Text="Create quote" />
        </asp:Panel>
    </b1:B1SecurityPanel>
</div>
