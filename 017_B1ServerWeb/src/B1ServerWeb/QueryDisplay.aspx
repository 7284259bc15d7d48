<%@ Page Title="Query results" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="QueryDisplay.aspx.cs" Inherits="B1ServerWeb.QueryDisplay" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:GridView ID="grdQueryDisplay" runat="server" />
</asp:Content>
