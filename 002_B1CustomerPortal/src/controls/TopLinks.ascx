<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.TopLinks" %>
<div class="top-links">
    <b1:B1SecurityPanel ID="spServiceLink" runat="server">
        <asp:HyperLink ID="hlqlSupport" runat="server" NavigateUrl="~/ServiceCalls.aspx" Text="Support" />
    </b1:B1SecurityPanel>
    <asp:HyperLink ID="hlqlPrint" runat="server" NavigateUrl="javascript:window.print()" Text="Print" />
    <b1:B1SecurityPanel ID="spOrderButton" runat="server">
        <asp:HyperLink ID="hlqlReorder" runat="server" NavigateUrl="~/OrderPad.aspx" Text="Reorder" />
    </b1:B1SecurityPanel>
    <asp:HyperLink ID="hlqlStatement" runat="server" NavigateUrl="~/Statement.aspx" Text="Statement" />
    <asp:HyperLink ID="hlSearch" runat="server" NavigateUrl="#" Text="Search" />
    <asp:TextBox ID="docNumTb" runat="server" />
    <asp:Button ID="searchBtn" runat="server" Text="Find" OnClick="searchBtn_Click" />
    <asp:HyperLink ID="searchResultsLink" runat="server" NavigateUrl="~/QuickSearchResults.aspx" Text="Results" />
</div>
