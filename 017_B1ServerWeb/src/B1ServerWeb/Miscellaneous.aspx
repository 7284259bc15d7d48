<%@ Page Title="Miscellaneous" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="Miscellaneous.aspx.cs" Inherits="B1ServerWeb.Miscellaneous" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p>Companies:</p>
    <ul>
    <% foreach (var company in CompanyConnections) { %>
        <li><%: company.Name %> (<%: company.CompanyDb %> on <%: company.Server %>)</li>
    <% } %>
    </ul>
    <asp:Panel ID="pnlMagento" runat="server" Visible="false">
        <a href="MagentoTest.aspx">Magento test</a>
    </asp:Panel>
</asp:Content>
