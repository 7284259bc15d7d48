<%@ Page Title="B1 Server Enabler" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="index.aspx.cs" Inherits="B1ServerWeb.index" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lblLogDisplayTitle" runat="server" Text="B1 Server Enabler administration: pick a page above." />
</asp:Content>
