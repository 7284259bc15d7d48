<%@ Control Language="C#" AutoEventWireup="true" Inherits="Portals.Shared.ReportEnabler.widgets.CustomParams" %>
<%-- The report's custom parameters (~/reporting/CustomParams.ascx): a summary of the values in use
     and the form that changes them. The fields are added by code (ZVAL_ + parameter name). --%>
<div class="custom-query-params">
    <ul id="paramsListMin" runat="server" class="custom-query-params-summary"></ul>
    <asp:LinkButton ID="btnShowCustomParams" runat="server" Text="Edit parameters"
        OnClientClick="var f=this.nextElementSibling;if(f)f.classList.toggle('hidden-param');return false;" />
    <asp:Panel ID="pnlCustomParamsForm" runat="server" CssClass="custom-query-params-form">
        <asp:Panel ID="pnlCustomParams" runat="server">
            <ul id="paramList" runat="server" class="custom-query-params-list"></ul>
            <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btn_UpdateCustomParams" />
        </asp:Panel>
    </asp:Panel>
    <asp:Label ID="ltlCustomParamsMessage" runat="server" CssClass="custom-query-params-message" Visible="false" />
    <asp:Repeater ID="ulErrors" runat="server">
        <HeaderTemplate><ul class="custom-query-params-errors"></HeaderTemplate>
        <ItemTemplate><li><%# HttpUtility.HtmlEncode(Container.DataItem) %></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </asp:Repeater>
    <asp:Literal ID="ltlFormatInteger" runat="server" Visible="false" Text="must be a whole number." />
    <asp:Literal ID="ltlFormatDecimal" runat="server" Visible="false" Text="must be a number." />
    <asp:Literal ID="ltlFormatDate" runat="server" Visible="false" Text="must be a date." />
    <asp:Literal ID="ltlFormatBlank" runat="server" Visible="false" Text="must not be blank." />
    <asp:Literal ID="ltlParamDropDownDefault" runat="server" Visible="false" Text="(choose)" />
</div>
