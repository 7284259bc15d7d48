<%@ Page Title="Messages" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="Messages.aspx.cs" Inherits="B1ServerWeb.Messages" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <asp:UpdateProgress ID="progressPanel" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
        <ProgressTemplate>Working...</ProgressTemplate>
    </asp:UpdateProgress>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            Company: <asp:DropDownList ID="ddlCompany" runat="server" />
            Message id: <asp:TextBox ID="tbMsgId" runat="server" />
            <asp:Button ID="btnLoadMessage" runat="server" Text="Load message" OnCommand="btnLoadMessage_Command" />
            <asp:Button ID="btnLoadInbox" runat="server" Text="Inbox" CommandName="inbox" OnCommand="btnLoadMessages_Command" />
            <asp:Button ID="btnLoadOutbox" runat="server" Text="Outbox" CommandName="outbox" OnCommand="btnLoadMessages_Command" />
            <asp:Button ID="btnLoadSent" runat="server" Text="Sent" CommandName="sent" OnCommand="btnLoadMessages_Command" />
            <asp:LinkButton ID="btnLoadSchema" runat="server" Text="message schema" OnCommand="btnLoadSchema_Command" />
            <br />
            <asp:Label ID="lblMessageId" runat="server" />
            <br />
            <asp:TextBox ID="tbMessageXML" runat="server" TextMode="MultiLine" Rows="20" Columns="100" />
            <asp:Button ID="btnSendMessage" runat="server" Text="Send" OnCommand="btnSendMessage_Command" />
            <br />
            <asp:TextBox ID="tbStatus" runat="server" TextMode="MultiLine" Rows="10" Columns="100" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
