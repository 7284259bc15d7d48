<%@ Page Language="C#" MasterPageFile="~/QueryPortalTool.Master" AutoEventWireup="true" CodeBehind="EmbeddedSyberoViewer.aspx.cs" Inherits="QueryPortalTool.docviewers.EmbeddedSyberoViewer" %>
<asp:Content ContentPlaceHolderID="TitleText" runat="server"><asp:Literal ID="ltlTitle" runat="server" Text="<%$ Resources:AppStrings, LblExtPageTitle %>" /></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <asp:Panel ID="MessagePanel" runat="server" Visible="false" CssClass="message">Sybero integration is not enabled.</asp:Panel>
    <iframe id="iframe" runat="server" class="external-page" frameborder="0" width="100%" height="800"></iframe>
</asp:Content>
