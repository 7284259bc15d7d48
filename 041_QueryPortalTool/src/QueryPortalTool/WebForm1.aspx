<%@ Page Language="C#" MasterPageFile="~/QueryPortalTool.Master" AutoEventWireup="true" CodeBehind="WebForm1.aspx.cs" Inherits="QueryPortalTool.WebForm1" %>
<asp:Content ContentPlaceHolderID="TitleText" runat="server"><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:AppStrings, LblEmployeePortal %>" /></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator runat="server" />
    <h2><asp:Literal ID="Literal2" runat="server" Text="<%$ Resources:AppStrings, LblWelcome %>" /></h2>
    <p><asp:Literal ID="Literal3" runat="server" Text="<%$ Resources:AppStrings, LblWelcomeText %>" /></p>
</asp:Content>
