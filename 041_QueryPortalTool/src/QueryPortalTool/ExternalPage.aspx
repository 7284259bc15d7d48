<%@ Page Language="C#" MasterPageFile="~/QueryPortalTool.Master" AutoEventWireup="true" CodeBehind="ExternalPage.aspx.cs" Inherits="QueryPortalTool.ExternalPage" %>
<asp:Content ContentPlaceHolderID="TitleText" runat="server"><asp:Literal ID="ltlTitle" runat="server" Text="<%$ Resources:AppStrings, LblExtPageTitle %>" /></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <iframe id="iframe" runat="server" class="external-page" frameborder="0" width="100%" height="800"></iframe>
</asp:Content>
