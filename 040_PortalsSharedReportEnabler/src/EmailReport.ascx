<%@ Control Language="C#" AutoEventWireup="true" Inherits="Portals.Shared.ReportEnabler.EmailReport" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%-- The report e-mail form (~/reporting/EmailReport.ascx), a popup opened by the viewer's Email
     button (puEmlReport.Show()). The page needs a ScriptManager (the site's master has it). --%>
<asp:HiddenField ID="hdnReportName" runat="server" />
<asp:HiddenField ID="hdnSender" runat="server" />
<asp:HiddenField ID="hdnSenderName" runat="server" />
<asp:HiddenField ID="hdnSelectedCustomer" runat="server" />
<asp:HiddenField ID="hdnDefaultSubject" runat="server" />
<asp:HiddenField ID="hdnDefaultAttachmentType" runat="server" />
<asp:UpdatePanel ID="pnlEmailReport" runat="server" UpdateMode="Conditional" OnUnload="UpdatePanel_Unload">
    <ContentTemplate>
        <dx:ASPxPopupControl ID="puEmlReport" runat="server" ClientInstanceName="puEmlReport" HeaderText="Email report">
            <ContentCollection>
                <dx:PopupControlContentControl ID="puEmlReportContentControl" runat="server">
                    <dx:ASPxPanel ID="pnlEmlReportControls" runat="server">
                        <PanelCollection>
                            <dx:PanelContent runat="server">
                                <asp:Label ID="SendTo" runat="server" Text="Send to" />
                                <dx:ASPxPanel ID="pnlCustomers" runat="server">
                                    <PanelCollection>
                                        <dx:PanelContent runat="server">
                                            <asp:Label ID="lblEmailCustomer" runat="server" Text="Customer" />
                                            <dx:ASPxComboBox ID="cmbCustomer" runat="server" TextField="Name" ValueField="Code" AutoPostBack="true"
                                                OnSelectedIndexChanged="cmbEmailCustomer_SelectedIndexChanged" OnCallback="cmbEmailCustomer_Callback" />
                                        </dx:PanelContent>
                                    </PanelCollection>
                                </dx:ASPxPanel>
                                <dx:ASPxPanel ID="pnlEmployeeRecipients" runat="server">
                                    <PanelCollection>
                                        <dx:PanelContent runat="server">
                                            <asp:Label ID="lblEmailEmployeeRecipients" runat="server" Text="My addresses" />
                                            <dx:ASPxListBox ID="lbEmailEmployeeRecipients" runat="server" SelectionMode="CheckColumn" TextField="Name" ValueField="Code" />
                                        </dx:PanelContent>
                                    </PanelCollection>
                                </dx:ASPxPanel>
                                <asp:Panel ID="pnlCustomerRecipientsLabel" runat="server">
                                    <asp:Label ID="lblEmailCustomerRecipients" runat="server" Text="Customer addresses" />
                                </asp:Panel>
                                <asp:Panel ID="pnlRecipientsLabel" runat="server">
                                    <asp:Label ID="lblEmailRecipients" runat="server" Text="Recipients" />
                                </asp:Panel>
                                <asp:UpdatePanel ID="pnlCustomerRecipients" runat="server" UpdateMode="Conditional" OnUnload="UpdatePanel_Unload">
                                    <ContentTemplate>
                                        <dx:ASPxListBox ID="lbEmailCustomerRecipients" runat="server" SelectionMode="CheckColumn" TextField="Name" ValueField="Code" />
                                    </ContentTemplate>
                                </asp:UpdatePanel>
                                <dx:ASPxCheckBox ID="chkEmailCopyToSender" runat="server" />
                                <asp:Label ID="lblEmailCopyToSender" runat="server" Text="Send me a copy" />
                                <asp:Label ID="lblEmailTo" runat="server" Text="To" />
                                <dx:ASPxLabel ID="lblEmailToDisplay" runat="server" />
                                <asp:HiddenField ID="hdnEmailToDisplay" runat="server" />
                                <asp:Label ID="lblEmailFrom" runat="server" Text="From" />
                                <dx:ASPxLabel ID="lblEmailFromDisplay" runat="server" />
                                <asp:Label ID="lblEmailSubject" runat="server" Text="Subject" />
                                <dx:ASPxTextBox ID="txtSubject" runat="server" />
                                <asp:Label ID="lblEmailMessage" runat="server" Text="Message" />
                                <dx:ASPxMemo ID="txtEmailMessage" runat="server" />
                                <asp:Label ID="lblEmailAttachment" runat="server" Text="Attachment" />
                                <dx:ASPxLabel ID="lblEmailAttachmentName" runat="server" />
                                <asp:Label ID="lblEmailAttachmentType" runat="server" Text="Attachment type" />
                                <dx:ASPxComboBox ID="cmbEmailAttachmentType" runat="server" TextField="Name" ValueField="Code" />
                                <asp:ValidationSummary ID="vsEmailReport" runat="server" ValidationGroup="EmailReportGroup" />
                                <asp:Button ID="btnEmailReportOk" runat="server" Text="Send" ValidationGroup="EmailReportGroup" OnClick="btnEmailReportOk_Click" />
                                <asp:Button ID="btnEmailReportCancel" runat="server" Text="Cancel" OnClientClick="puEmlReport.Hide(); return false;" />
                            </dx:PanelContent>
                        </PanelCollection>
                    </dx:ASPxPanel>
                </dx:PopupControlContentControl>
            </ContentCollection>
        </dx:ASPxPopupControl>
    </ContentTemplate>
</asp:UpdatePanel>
