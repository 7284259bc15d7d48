<%@ Page Title="Error" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="ErrorPage.aspx.cs" Inherits="B1ServerWeb.ErrorPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p>An error occurred while processing the request. The details are in the enabler's log.</p>
</asp:Content>
