<%@ Control Language="C#" AutoEventWireup="true" Inherits="Portals.Shared.ReportEnabler.reportmenu" %>
<%@ Register Assembly="B1ClientEnabler.Core" Namespace="B1ClientEnabler.Core.UI" TagPrefix="b1" %>
<%-- The report menu (~/reporting/reportmenu.ascx): the stored query _QPT_MENUS_LOCALE (the code
     adds PortalApp and Locale), by category, the entries the user's roles may see. ExpandCategory
     and SetSelectedItem are the site's scripts. --%>
<b1:B1DataSource ID="qpMenuData" runat="server" ReadFromURL="false" URI="/query/_QPT_MENUS_LOCALE.aspx?format=dataset" />
<asp:Literal ID="hdnGroupCss" runat="server" Visible="false" Text="menu-group" />
<asp:Literal ID="hdnItemCss" runat="server" Visible="false" Text="menu-items collapse" />
<asp:Literal ID="hdnItemCssShow" runat="server" Visible="false" Text="menu-items collapse in" />
<asp:Repeater ID="categoryRepeater" runat="server" Visible="false" OnItemDataBound="MenuItemDatabound">
    <HeaderTemplate><ul class="report-menu"></HeaderTemplate>
    <ItemTemplate>
        <li class="<%# hdnGroupCss.Text %>">
            <asp:HyperLink ID="hlCategory" runat="server" NavigateUrl="#" Text='<%# HttpUtility.HtmlEncode(Eval("Text")) %>' />
            <ul class="<%# Eval("CssClass") %>">
                <asp:Repeater ID="itemRepeater" runat="server" DataSource='<%# Eval("Children") %>' OnItemDataBound="MenuItemDatabound">
                    <ItemTemplate>
                        <li><asp:HyperLink ID="hlItemText" runat="server" NavigateUrl='<%# Eval("NavigateUrl") %>' Target='<%# Eval("Target") %>' Text='<%# HttpUtility.HtmlEncode(Eval("Text")) %>' /></li>
                    </ItemTemplate>
                </asp:Repeater>
            </ul>
        </li>
    </ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
</asp:Repeater>
