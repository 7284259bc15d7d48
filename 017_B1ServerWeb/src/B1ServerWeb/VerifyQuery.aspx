<%@ Page Title="Verify query" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="VerifyQuery.aspx.cs" Inherits="B1ServerWeb.VerifyQuery" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdateProgress ID="progressPanel" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
        <ProgressTemplate>Working...</ProgressTemplate>
    </asp:UpdateProgress>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:Panel ID="ErrorPanel" runat="server" />
            Live query:
            <asp:TextBox ID="LiveQuery" runat="server" TextMode="MultiLine" Rows="5" Columns="100" />
            <asp:Button ID="RunLiveQuery" runat="server" Text="Check" OnClick="RunLiveQuery_Click" />
            <asp:Panel ID="LiveQueryResult" runat="server" Width="20" Height="20" />
            <asp:Panel ID="Local" runat="server" GroupingText="Local">
                Company: <asp:DropDownList ID="LocalCompanyList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="LocalCompany_SelectedIndexChanged" />
                Category: <asp:DropDownList ID="LocalCatagoryList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="LocalCatagoryList_SelectedIndexChanged" />
                Query: <asp:DropDownList ID="LocalQueryList" runat="server" />
            </asp:Panel>
            <asp:Panel ID="Remote" runat="server" GroupingText="Remote">
                Enabler URL: <asp:TextBox ID="RemoteServer" runat="server" Columns="60" />
                <asp:Button ID="LoadQuery" runat="server" Text="Compare definitions" OnClick="LoadQuery_Click" />
            </asp:Panel>
            <asp:Table ID="QueryTable" runat="server" Width="100%" />
            Local URL: <asp:Label ID="lblQueryURL" runat="server" />
            <asp:TextBox ID="tbQueryStringParams" runat="server" Columns="60" />
            Remote URL: <asp:Label ID="RemoteQueryUrl" runat="server" />
            <asp:TextBox ID="RemoteQueryStringParams" runat="server" Columns="60" />
            <asp:Button ID="btnRunQuery" runat="server" Text="Compare results" OnClick="btnRunQuery_Click" />
            <asp:Panel ID="PanelInd" runat="server" Width="20" Height="20" />
            <asp:GridView ID="LocalGrid" runat="server" />
            <asp:GridView ID="RemoteGrid" runat="server" />
            <asp:HyperLink ID="hlSampleQueryLink" runat="server" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
