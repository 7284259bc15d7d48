<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ErrorPage.aspx.cs" Inherits="QueryPortalTool.ErrorPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p class="version"><asp:Literal ID="Literal2" runat="server" /></p>
    <h2><asp:Literal ID="ltlErrorPage" runat="server" Text="<%$ Resources:AppStrings, LblErrorPageTitle %>" /></h2>
    <p><asp:Literal ID="b1webapiLiteral" runat="server" Visible="false" Text="<%$ Resources:AppStrings, LblErrorPageB1WebAPI %>" />
       <asp:Literal ID="errorLiteral" runat="server" Text="<%$ Resources:AppStrings, LblErrorPageErrorText %>" /></p>
    <p><asp:Literal ID="ltlErrorPageMessage" runat="server" Text="<%$ Resources:AppStrings, LblErrorPageMessage %>" /></p>
    <p><asp:Literal ID="ltlRestartApp" runat="server" Text="<%$ Resources:AppStrings, LblRestartApp %>" /></p>
</asp:Content>
