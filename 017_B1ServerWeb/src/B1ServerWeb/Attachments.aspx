<%@ Page Title="Attachments" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="Attachments.aspx.cs" Inherits="B1ServerWeb.Attachments" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    Company: <asp:DropDownList ID="ddlCompany" runat="server" />
    AbsEntry: <asp:TextBox ID="tbAbsEntry" runat="server" />
    <asp:Button ID="btnGetAttachmentInfo" runat="server" Text="Get attachment info" OnClick="btnGetAttachmentInfo_Click" />
    <asp:HyperLink ID="infoLink" runat="server" Target="_blank" />
    <br />
    <asp:Label ID="lblFileLinkList" runat="server" Text="Files:" />
    <asp:Repeater ID="attachmentInfoList" runat="server">
        <ItemTemplate>
            <div><%# Eval("LineNum") %>: <%# Eval("FileName") %>.<%# Eval("FileExtension") %>
                <a href='<%# Eval("DetailLink") %>' target="_blank">details</a>
                <a href='<%# Eval("RawLink") %>' target="_blank">file</a></div>
        </ItemTemplate>
    </asp:Repeater>
    <pre><asp:Literal ID="litXML" runat="server" /></pre>
    <asp:LinkButton ID="lbDisplayUpdate" runat="server" Text="show attachment update" OnClick="lbDisplayUpdate_Click" />
    <asp:Panel ID="pnlUpdate" runat="server" Visible="false">
        File: <asp:FileUpload ID="fuAttachment" runat="server" />
        <asp:Button ID="btnUploadFile" runat="server" Text="Upload" OnClick="btnUploadFile_Click" />
        <pre><asp:Literal ID="litFileUploadXML" runat="server" /></pre>
        AbsEntry: <asp:TextBox ID="tbAbsEntryUpdate" runat="server" />
        uniqueFileName: <asp:TextBox ID="tbUniqueFileNameUpdate" runat="server" />
        <asp:Button ID="btnGenerateUpdateXML" runat="server" Text="Generate update XML" OnClick="btnGenerateUpdateXML_Click" />
        <asp:Label ID="lblAttachmentUpdateURL" runat="server" />
        <asp:Label ID="lblUpdateValidationMessage" runat="server" />
        <br />
        <asp:TextBox ID="tbUpdateXML" runat="server" TextMode="MultiLine" Rows="10" Columns="100" />
        <asp:Button ID="btnDoUpdate" runat="server" Text="Update" OnClick="btnDoUpdate_Click1" />
        <pre><asp:Literal ID="litUpdateResultXML" runat="server" /></pre>
    </asp:Panel>
</asp:Content>
