<%@ Page Title="Queries" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="../Test.aspx.cs" Inherits="Test" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdateProgress ID="progressPanel" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
        <ProgressTemplate>Working...</ProgressTemplate>
    </asp:UpdateProgress>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            Company: <asp:DropDownList ID="ddlCompany" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompany_SelectedIndexChanged" />
            Category: <asp:DropDownList ID="ddlCategory" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCategory_SelectedIndexChanged" />
            Query: <asp:DropDownList ID="ddlQueryList" runat="server" />
            <asp:Button ID="btnLoadQueryDef" runat="server" Text="Load definition" OnClick="btnLoadQueryDef_Click" />
            <br />
            <asp:TextBox ID="tbQueryDef" runat="server" TextMode="MultiLine" Rows="8" Columns="120" />
            <br />
            URL: <asp:Label ID="lblQueryURL" runat="server" />
            Parameters: <asp:TextBox ID="tbQueryStringParams" runat="server" Columns="60" />
            <asp:DropDownList ID="ddlAcceptType" runat="server">
                <asp:ListItem Text="text/xml" Value="text/xml" />
                <asp:ListItem Text="application/json" Value="application/json" />
            </asp:DropDownList>
            <asp:Button ID="btnRunQuery" runat="server" Text="Run" OnClick="btnRunQuery_Click" />
            <asp:HyperLink ID="hlSampleQueryLink" runat="server" Target="_blank" />
            <asp:HyperLink ID="lnkQueryGrid" runat="server" Target="_blank" />
            <br />
            <asp:TextBox ID="tbQueryXML" runat="server" TextMode="MultiLine" Rows="20" Columns="120" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
