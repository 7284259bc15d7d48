<%@ Page Language="C#" MasterPageFile="~/QueryPortalTool.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="QueryPortalTool._Default" %>
<asp:Content ContentPlaceHolderID="TitleText" runat="server"><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:AppStrings, LblEmployeePortal %>" /></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h1><asp:Literal ID="Literal2" runat="server" Text="<%$ Resources:AppStrings, LblWelcomeToEmployeePortal %>" /></h1>
    <asp:PlaceHolder ID="cntHolder" runat="server" />
</asp:Content>
