<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.HeaderLinks" %>
<div class="header-links">
    <asp:HyperLink ID="hlChangePassword" runat="server" NavigateUrl="~/ChangePassword.aspx" Text="Change password" />
    <asp:HyperLink ID="hlLogout" runat="server" NavigateUrl="~/Page/Logout" Text="Log out" />
    <b1:B1LogoutButton ID="logoutBtn" runat="server" Text="Log out" />
</div>
