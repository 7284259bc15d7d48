<%@ Page Title="Metadata installer" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="MetaDataInstaller.aspx.cs" Inherits="B1ServerWeb.MetaDataInstaller" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    Metadata package (zip): <asp:FileUpload ID="FileUpload1" runat="server" />
    <asp:Button ID="btnsave" runat="server" Text="Install" OnClick="btnsave_Click" />
    <br />
    <asp:Label ID="lblmessage" runat="server" />
    <br />
    <asp:TextBox ID="txtResult" runat="server" TextMode="MultiLine" Rows="25" Columns="120" />
</asp:Content>
