<%@ Page Title="Objects" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="Transaction.aspx.cs" Inherits="B1ServerWeb.Transaction" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdateProgress ID="progressPanel" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
        <ProgressTemplate>Working...</ProgressTemplate>
    </asp:UpdateProgress>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:DropDownList ID="RadioButtonList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadioButtonList1_SelectedIndexChanged">
                <asp:ListItem Text="B1 objects" Value="objects" />
                <asp:ListItem Text="User-defined tables" Value="udt" />
                <asp:ListItem Text="User-defined objects" Value="udo" />
            </asp:DropDownList>
            Accept:
            <asp:DropDownList ID="ddlAcceptType" runat="server">
                <asp:ListItem Text="text/xml" Value="text/xml" />
                <asp:ListItem Text="application/json" Value="application/json" />
            </asp:DropDownList>
            <asp:Panel ID="pnlLoadObjects" runat="server">
                Company: <asp:DropDownList ID="ddlCompany" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompany_SelectedIndexChanged" />
                Type: <asp:DropDownList ID="ddlObjectType" runat="server" />
                <asp:DropDownList ID="ddlReadOnly" runat="server">
                    <asp:ListItem Text="edit" Value="edit" />
                    <asp:ListItem Text="display" Value="display" />
                    <asp:ListItem Text="new" Value="new" />
                </asp:DropDownList>
                Key: <asp:TextBox ID="tbKey" runat="server" />
                <asp:Button ID="btnLoadObject" runat="server" Text="Load" OnClick="btnLoadObject_Click" />
            </asp:Panel>
            <asp:Panel ID="pnlLoadUDT" runat="server" Visible="false">
                Company: <asp:DropDownList ID="tbUdtCompany" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompany_SelectedIndexChanged" />
                Table: <asp:DropDownList ID="tbUdtName" runat="server" DataTextField="Description" DataValueField="TableName" />
                Code: <asp:TextBox ID="tbUdtKey" runat="server" />
                <asp:Button ID="btnLoadUDT" runat="server" Text="Load" OnClick="btnLoadUDT_Click" />
            </asp:Panel>
            <asp:Panel ID="pnlLoadUDO" runat="server" Visible="false">
                Company: <asp:DropDownList ID="tbUdoCompany" runat="server" AutoPostBack="true" OnSelectedIndexChanged="tbUdoCompany_SelectedIndexChanged" />
                UDO: <asp:DropDownList ID="tbUdoName" runat="server" DataTextField="Name" DataValueField="Code" />
                Key: <asp:TextBox ID="tbUdoKey" runat="server" />
                <asp:Button ID="btnLoadUDO" runat="server" Text="Load" OnClick="btnLoadUDO_Click" />
            </asp:Panel>
            <asp:LinkButton ID="lnkBatchXML" runat="server" Text="batch template" OnClick="lnkBatchXML_Click" />
            URL: <asp:HyperLink ID="urlLink" runat="server" Target="_blank" />
            <asp:Label ID="lblMessage" runat="server" />
            <br />
            <asp:TextBox ID="tbXML" runat="server" TextMode="MultiLine" Rows="20" Columns="120" />
            <br />
            <asp:Button ID="btnDoUpdate" runat="server" Text="Update" OnClick="btnDoUpdate_Click" />
            <asp:Button ID="btnInsert" runat="server" Text="Insert" OnClick="btnInsert_Click" />
            <asp:Button ID="btnPreview" runat="server" Text="Preview" OnClick="btnPreview_Click" />
            <asp:Button ID="btnDoDelete" runat="server" Text="Delete" OnClick="btnDoDelete_Click" />
            <asp:Button ID="btnSubmitBatch" runat="server" Text="Submit batch" Visible="false" OnClick="btnSubmitBatch_Click" />
            <br />
            Unit of work:
            <asp:Button ID="btnNewUOW" runat="server" Text="New" OnClick="btnNewUOW_Click" />
            <asp:TextBox ID="tbTransactionGUID" runat="server" Columns="40" />
            <asp:Button ID="btnRegisterUpdate" runat="server" Text="Register update" OnClick="btnRegisterUpdate_Click" />
            <asp:Button ID="btnRegisterInsert" runat="server" Text="Register insert" OnClick="btnRegisterInsert_Click" />
            <asp:Button ID="btnCommit" runat="server" Text="Commit" OnClick="btnCommit_Click" />
            <asp:Button ID="btnRollback" runat="server" Text="Rollback" OnClick="btnRollback_Click" />
            <br />
            <asp:TextBox ID="tbStatus" runat="server" TextMode="MultiLine" Rows="10" Columns="120" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
