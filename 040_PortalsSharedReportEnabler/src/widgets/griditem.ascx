<%@ Control Language="C#" AutoEventWireup="true" Inherits="Portals.Shared.ReportEnabler.widgets.GridItem" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register TagPrefix="re" TagName="CustomParams" Src="CustomParams.ascx" %>
<%@ Register TagPrefix="re" TagName="EmailReport" Src="EmailReport.ascx" %>
<%-- The grid report (~/reporting/griditem.ascx): custom parameters, the layout list, save, export,
     e-mail and the grid. CustomParams.ascx and EmailReport.ascx sit in the same folder. --%>
<dx:ASPxPanel ID="ASPxPanel1" runat="server">
    <PanelCollection>
        <dx:PanelContent ID="PanelContent1" runat="server">
            <re:CustomParams ID="customParams" runat="server" />
        </dx:PanelContent>
    </PanelCollection>
</dx:ASPxPanel>
<div class="report-toolbar">
    <dx:ASPxDropDownEdit ID="ddeLayouts" runat="server">
        <DropDownWindowTemplate>
            <dx:ASPxGridView ID="dgvLayoutDropDown" runat="server" KeyFieldName="LayoutName" AutoGenerateColumns="false"
                OnCustomButtonCallback="dgvSavedLayouts_CustomButtonCallback" OnHtmlRowPrepared="dgvSavedLayouts_HtmlRowPrepared"
                OnCustomButtonInitialize="dgvSavedLayouts_CustomButtonInitialize">
                <Settings ShowColumnHeaders="false" />
                <SettingsPager Mode="ShowAllRecords" />
                <Columns>
                    <dx:GridViewCommandColumn>
                        <CustomButtons>
                            <dx:GridViewCommandColumnCustomButton ID="btnLoad" Text="Load" />
                            <dx:GridViewCommandColumnCustomButton ID="btnDelete" Text="Delete" />
                        </CustomButtons>
                    </dx:GridViewCommandColumn>
                </Columns>
            </dx:ASPxGridView>
        </DropDownWindowTemplate>
    </dx:ASPxDropDownEdit>
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    <asp:Button ID="btnSaveAs" runat="server" Text="Save As" OnClientClick="puSaveAs.Show(); return false;" />
    <ul class="report-actions">
        <li id="liEmailReport" runat="server">
            <asp:Button ID="btnEmail" runat="server" Text="Email" OnClientClick="puEmlReport.Show(); return false;" />
        </li>
    </ul>
    <asp:Panel ID="exportOptions" runat="server">
        <asp:Label ID="Label2" runat="server" Text="Export" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Excel" CommandName="excel" OnClick="buttonExport_Click" />
        <asp:Button ID="btnExportToCSV" runat="server" Text="CSV" CommandName="csv" OnClick="buttonExport_Click" />
    </asp:Panel>
    <dx:ASPxPanel ID="advancedMenu" runat="server">
        <PanelCollection>
            <dx:PanelContent ID="advancedMenuContent" runat="server">
                <asp:Panel ID="advancedoptionsPanel" runat="server">
                    <asp:Label ID="Label1" runat="server" Text="Advanced" />
                    <asp:Button ID="btnDefaultView" runat="server" Text="Save as default" OnClick="btnSaveDefaultForAll" />
                    <asp:Button ID="btnFilterParams" runat="server" Text="Filter" OnClientClick="return false;" />
                    <asp:Button ID="btnCustomizationWindow" runat="server" Text="Columns" OnClientClick="return false;" />
                    <asp:Button ID="btnDeleteAllLayouts" runat="server" Text="Delete all layouts" OnClick="btnDeleteAllLayouts_Click" />
                    <asp:Button ID="btnRefreshLiveData" runat="server" Text="Refresh" OnClick="RefreshLiveData" />
                </asp:Panel>
            </dx:PanelContent>
        </PanelCollection>
    </dx:ASPxPanel>
</div>
<asp:Panel ID="rptPanel" runat="server">
    <dx:ASPxGridView ID="gridReportCtrl" runat="server" ClientInstanceName="gridReportCtrl" AutoGenerateColumns="false"
        OnDataBinding="grid_DataBinding" OnHtmlRowCreated="grid_HtmlRowCreated" OnSummaryDisplayText="gridSummaryDisplayText"
        OnHtmlDataCellPrepared="gridsHtmlDataCellPrepared" OnCustomCallback="grid_CustomCallback">
        <Settings ShowFilterRow="true" />
        <Columns>
            <%-- The document link of rows with Z_PRIMARY/Z_TYPE/Z_DISPLAY columns; hidden otherwise.
                 The link takes the object type ({0}) and key ({1}). --%>
            <dx:GridViewDataColumn Name="colDocLink" Caption=" ">
                <DataItemTemplate>
                    <asp:HyperLink ID="urlDetailsArrow" runat="server" NavigateUrl="~/document.aspx?type={0}&amp;key={1}" ImageUrl="~/assets/img/arrow.gif" />
                    <asp:HyperLink ID="urlDetails" runat="server" NavigateUrl="~/document.aspx?type={0}&amp;key={1}" />
                </DataItemTemplate>
            </dx:GridViewDataColumn>
        </Columns>
    </dx:ASPxGridView>
    <dx:ASPxGridViewExporter ID="aspxGridViewExport" runat="server" GridViewID="gridReportCtrl" />
    <asp:Label ID="lblPageSize" runat="server" Text="Rows per page" />
    <dx:ASPxComboBox ID="cboPagerSize" runat="server" onchange="gridReportCtrl.PerformCallback(event.target.value)">
        <Items>
            <dx:ListEditItem Text="10" Value="10" />
            <dx:ListEditItem Text="20" Value="20" />
            <dx:ListEditItem Text="50" Value="50" />
            <dx:ListEditItem Text="100" Value="100" />
        </Items>
    </dx:ASPxComboBox>
</asp:Panel>
<asp:Panel ID="queryError" runat="server" Visible="false">
    <asp:Literal ID="ltlReportNonFunctioning" runat="server" Text="This report is not functioning." />
</asp:Panel>
<dx:ASPxPopupControl ID="puSaveAs" runat="server" ClientInstanceName="puSaveAs" HeaderText="Save layout as">
    <ContentCollection>
        <dx:PopupControlContentControl ID="PopupControlContentControl1" runat="server">
            <asp:Panel ID="layoutContols" runat="server">
                <asp:Literal ID="ltlEnterName" runat="server" Text="Layout name" />
                <dx:ASPxTextBox ID="txtLayoutName" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtLayoutName"
                    ValidationGroup="SaveLayoutAs" ErrorMessage="Enter a layout name." Display="Dynamic" />
                <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtLayoutName"
                    ValidationGroup="SaveLayoutAs" ValidationExpression="^[^&lt;&gt;]{1,100}$" ErrorMessage="Use at most 100 characters, without &lt; or &gt;." Display="Dynamic" />
                <asp:Panel ID="pnlGlobalCheck" runat="server">
                    <dx:ASPxCheckBox ID="chkGlobal" runat="server" Text="Shared with everyone" />
                </asp:Panel>
                <asp:Button ID="btnSaveLayoutAsOk" runat="server" Text="OK" ValidationGroup="SaveLayoutAs" OnClick="btnSaveLayoutAsOk_Click" />
                <asp:Button ID="btnSaveLayoutCancel" runat="server" Text="Cancel" OnClientClick="puSaveAs.Hide(); return false;" />
            </asp:Panel>
        </dx:PopupControlContentControl>
    </ContentCollection>
</dx:ASPxPopupControl>
<re:EmailReport ID="ucEmlReport" runat="server" />
<asp:UpdatePanel ID="updEmailReport" runat="server">
    <ContentTemplate>
        <asp:Panel ID="pnlEmailSuccess" runat="server" Visible="false">
            <asp:Label ID="lblEmailSuccessMessage" runat="server" />
        </asp:Panel>
        <asp:Panel ID="pnlEmailError" runat="server" Visible="false">
            <asp:Label ID="lblEmailErrorMessage" runat="server" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
<asp:HiddenField ID="hdnSaveLayout" runat="server" />
<asp:HiddenField ID="hdnUntitled" runat="server" Value="Untitled" />
<asp:HiddenField ID="hdnFilterDefault" runat="server" Value="contains" />
