<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="404.aspx.cs" Inherits="QueryPortalTool._404" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p class="version"><asp:Literal ID="Literal2" runat="server" /></p>
    <h2><asp:Literal ID="ltlErrorPage" runat="server" Text="<%$ Resources:AppStrings, LblErrorPage %>" /> 404</h2>
    <p><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:AppStrings, LblError %>" /></p>
    <p><asp:Literal ID="errorLiteral" runat="server" Text="<%$ Resources:AppStrings, Lbl404ErrorPageErrorText %>" />
       <asp:Literal ID="errorLiteral2" runat="server" /></p>
    <p><asp:Literal ID="ltlErrorPageMessage" runat="server" Text="<%$ Resources:AppStrings, Lbl404ErrorPageMessage %>" /></p>
    <p><a href="Default.aspx"><asp:Literal ID="back" runat="server" Text="<%$ Resources:AppStrings, LblGoBack %>" /></a></p>
</asp:Content>
