<%@ Page Title="Login" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="login.aspx.cs" Inherits="QueryPortalTool.Login" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2><asp:Literal ID="ltlTitle" runat="server" Text="<%$ Resources:AppStrings, LblLoginPageTitle %>" /></h2>
    <asp:Literal ID="LiteralSessionEnd" runat="server" Text="<%$ Resources:AppStrings, LblLoginSessionEnd %>" />
    <b1:B1Login ID="b1LoginControl" runat="server" XMLDataSourceID="b1LoginDataSource" LoginObjectType="oEmployeesInfo">
        <LayOutTemplate>
            <p class="failure"><asp:Literal ID="FailureText" runat="server" EnableViewState="false" /></p>
            <p><label for="UserName"><%= Resources.AppStrings.LblLoginUserName %></label>
               <asp:TextBox ID="UserName" runat="server" /></p>
            <p><label for="Password"><%= Resources.AppStrings.LblLoginPassword %></label>
               <asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
            <p><asp:Button ID="loginBtn" runat="server" Text="<%$ Resources:AppStrings, LblLoginSignIn %>" /></p>
            <asp:PlaceHolder ID="SyberoLogin" runat="server"><p><a href="login.aspx?sbsso=true">Sybero</a></p></asp:PlaceHolder>
        </LayOutTemplate>
    </b1:B1Login>
    <b1:B1DataSource ID="b1LoginDataSource" runat="server" />
    <b1:B1DataSource ID="ssoDatasource" runat="server" />
</asp:Content>
