<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.UserInfo" %>
<div class="user-info">
    <asp:HyperLink ID="hlUserName" runat="server" />
    <asp:Literal ID="ltlCompanyName" runat="server" />
</div>
