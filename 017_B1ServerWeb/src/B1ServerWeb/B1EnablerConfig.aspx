<%@ Page Title="Configuration" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="B1EnablerConfig.aspx.cs" Inherits="B1ServerWeb.B1EnablerConfig" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:TextBox ID="tbConfigTextbox" runat="server" TextMode="MultiLine" Rows="35" Columns="140" />
    <br />
    <asp:Button ID="btnSaveConfig" runat="server" Text="Save" OnClick="btnSaveConfig_Click" />
    <asp:Button ID="btnFormatXml" runat="server" Text="Format XML" OnClick="btnFormatXML_Click" />
    <asp:Button ID="btnValidateXml" runat="server" Text="Validate XML" OnClick="btnValidateXML_Click" />
    <asp:Label ID="lblError" runat="server" />
</asp:Content>
