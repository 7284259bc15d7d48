<%@ Page Title="Log" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="B1ServerWeb._Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lblLogDisplayTitle" runat="server" Text="Current log (logs/B1ServerEnabler.log)" />
    <br />
    <asp:TextBox ID="tbLog" runat="server" TextMode="MultiLine" ReadOnly="true" Rows="30" Columns="140" />
    <br />
    Previous logs: <asp:DropDownList ID="ddlPreviousLogs" runat="server" />
</asp:Content>
