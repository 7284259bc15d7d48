<%@ Page Language="C#" MasterPageFile="~/Site.Master" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2><asp:Literal runat="server" Text="<%$ Resources:AppStrings, LblUserNotAuthorized %>" /></h2>
    <p><a href="Default.aspx"><asp:Literal runat="server" Text="<%$ Resources:AppStrings, LblGoBack %>" /></a></p>
</asp:Content>
