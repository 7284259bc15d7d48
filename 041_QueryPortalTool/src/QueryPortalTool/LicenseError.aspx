<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="LicenseError.aspx.cs" Inherits="QueryPortalTool.LicenseError" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:AppStrings, LblLicenseErrorHeader %>" /></h2>
    <p><asp:Literal ID="Literal2" runat="server" Text="<%$ Resources:AppStrings, LblLicenseErrorMessage %>" /></p>
    <p><asp:Literal ID="Literal3" runat="server" Text="<%$ Resources:AppStrings, LblLicenseErrorTitle %>" /></p>
</asp:Content>
