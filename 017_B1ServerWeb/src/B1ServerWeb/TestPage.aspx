<%@ Page Title="Transaction test" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="../TestPage.aspx.cs" Inherits="TestPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    Company: <asp:TextBox ID="txtCompany" runat="server" />
    Transaction type: <asp:TextBox ID="txtTransType" runat="server" />
    <asp:Label ID="lblUri" runat="server" />
    <br />
    <asp:TextBox ID="tbXML" runat="server" TextMode="MultiLine" Rows="20" Columns="120" />
    <br />
    <asp:Button ID="btnDoUpdate" runat="server" Text="Update" OnClick="btnDoUpdate_Click" />
    <asp:Button ID="btnInsert" runat="server" Text="Insert" OnClick="btnInsert_Click" />
    <br />
    <asp:TextBox ID="tbStatus" runat="server" TextMode="MultiLine" Rows="10" Columns="120" />
</asp:Content>
