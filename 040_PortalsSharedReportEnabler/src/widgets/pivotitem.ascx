<%@ Control Language="C#" AutoEventWireup="true" Inherits="Portals.Shared.ReportEnabler.widgets.PivotItem" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxPivotGrid" TagPrefix="dxpg" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.XtraCharts.Web" TagPrefix="dxchart" %>
<%@ Register TagPrefix="re" TagName="CustomParams" Src="CustomParams.ascx" %>
<%@ Register TagPrefix="re" TagName="EmailReport" Src="EmailReport.ascx" %>
<%-- The pivot and chart report (~/reporting/pivotitem.ascx): custom parameters, the layout list,
     save, export, e-mail, the pivot grid, its chart and the cell detail popup.
     CustomParams.ascx and EmailReport.ascx sit in the same folder. --%>
<asp:Panel ID="reportAlert" runat="server" Visible="false" CssClass="report-alert">
    <asp:Literal ID="reportAlertMsg" runat="server" />
</asp:Panel>
<re:CustomParams ID="customParams" runat="server" />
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
    <asp:Button ID="btnExportChart" runat="server" Text="Chart image" OnClientClick="return false;" />
    <asp:Panel ID="exportOptions" runat="server">
        <asp:Label ID="Label2" runat="server" Text="Export" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Excel" CommandName="excel" OnClick="buttonExport_Click" />
        <asp:Button ID="btnExportToCSV" runat="server" Text="CSV" CommandName="csv" OnClick="buttonExport_Click" />
    </asp:Panel>
    <asp:Panel ID="Panel1" runat="server">
        <asp:Label ID="Label3" runat="server" Text="Export data" />
        <asp:Button ID="btnRawExportToExcel" runat="server" Text="Excel" CommandName="excel" OnClick="buttonExportRaw_Click" />
        <asp:Button ID="btnRawExportToCSV" runat="server" Text="CSV" CommandName="csv" OnClick="buttonExportRaw_Click" />
    </asp:Panel>
    <dx:ASPxPanel ID="pivotMenu" runat="server">
        <PanelCollection>
            <dx:PanelContent ID="pivotMenuContent" runat="server">
                <asp:Panel ID="advancedoptionsPanel" runat="server">
                    <asp:Label ID="Label1" runat="server" Text="Advanced" />
                    <asp:Button ID="btnDefaultView" runat="server" Text="Save as default" OnClick="btnSaveDefaultForAll" />
                    <asp:Button ID="btnFilterParams" runat="server" Text="Filter" OnClientClick="return false;" />
                    <asp:Button ID="btnCustomizationWindow" runat="server" Text="Fields" OnClientClick="return false;" />
                    <asp:Button ID="btnCharts" runat="server" Text="Chart options" OnClientClick="puChartOptions.Show(); return false;" />
                    <asp:Button ID="btnDeleteAllLayouts" runat="server" Text="Delete all layouts" OnClick="btnDeleteAllLayouts_Click" />
                    <asp:Button ID="btnRefreshLiveData" runat="server" Text="Refresh" OnClick="RefreshLiveData" />
                </asp:Panel>
            </dx:PanelContent>
        </PanelCollection>
    </dx:ASPxPanel>
</div>
<asp:Panel ID="rptPanel" runat="server">
    <dxchart:WebChartControl ID="pivotChart" runat="server" ClientInstanceName="pivotChart" Width="800" Height="400"
        OnCustomCallback="ChartCallBack" OnCustomDrawAxisLabel="DrawAxisLabels" OnCustomDrawSeriesPoint="DrawSeriesPoint" />
    <dxpg:ASPxPivotGrid ID="pivotDisplay" runat="server" ClientInstanceName="pivotDisplay"
        OnDataBinding="grid_DataBinding" OnCustomCallback="grid_CustomCallback" />
    <dxpg:ASPxPivotGridExporter ID="pivotExporter" runat="server" ASPxPivotGridID="pivotDisplay" />
    <dx:ASPxLabel ID="lblPageSize" runat="server" Text="Rows per page" />
    <dx:ASPxComboBox ID="cboPageSize" runat="server" onchange="pivotDisplay.PerformCallback(event.target.value)">
        <Items>
            <dx:ListEditItem Text="10" Value="10" />
            <dx:ListEditItem Text="20" Value="20" />
            <dx:ListEditItem Text="50" Value="50" />
            <dx:ListEditItem Text="100" Value="100" />
        </Items>
    </dx:ASPxComboBox>
</asp:Panel>
<dx:ASPxPopupControl ID="puCellDetail" runat="server" ClientInstanceName="puCellDetail" HeaderText="Detail">
    <ContentCollection>
        <dx:PopupControlContentControl runat="server">
            <dx:ASPxGridView ID="gvCellDetail" runat="server" ClientInstanceName="gvCellDetail" AutoGenerateColumns="false"
                OnCustomCallback="PivotCellDetailCallBack" />
        </dx:PopupControlContentControl>
    </ContentCollection>
</dx:ASPxPopupControl>
<asp:Panel ID="queryError" runat="server" Visible="false">
    <asp:Literal ID="ltlReportError" runat="server" />
</asp:Panel>
<dx:ASPxPopupControl ID="puSaveAs" runat="server" ClientInstanceName="puSaveAs" HeaderText="Save layout as">
    <ContentCollection>
        <dx:PopupControlContentControl ID="puSaveAsContentControl" runat="server">
            <asp:Literal ID="ltlPivotLayoutName" runat="server" Text="Layout name" />
            <dx:ASPxTextBox ID="txtLayoutName" runat="server" />
            <asp:Panel ID="pnlGlobalCheck" runat="server">
                <dx:ASPxCheckBox ID="chkGlobal" runat="server" Text="Shared with everyone" />
            </asp:Panel>
            <asp:Button ID="btnSaveAsOk" runat="server" Text="OK" OnClick="btnSaveLayoutAsOk_Click" />
            <asp:Button ID="btnCancelSaveAs" runat="server" Text="Cancel" OnClientClick="puSaveAs.Hide(); return false;" />
        </dx:PopupControlContentControl>
    </ContentCollection>
</dx:ASPxPopupControl>
<dx:ASPxPopupControl ID="puChartOptions" runat="server" ClientInstanceName="puChartOptions" HeaderText="Chart options">
    <ContentCollection>
        <dx:PopupControlContentControl ID="puChartOptionsContent" runat="server">
            <asp:Literal ID="ltlChartType" runat="server" Text="Chart type" />
            <dx:ASPxComboBox ID="cbChartType" runat="server" />
            <asp:Literal ID="ltlPallete" runat="server" Text="Palette" />
            <dx:ASPxComboBox ID="cbPalleteOptions" runat="server" />
            <asp:Literal ID="LtlChartWidth" runat="server" Text="Width" />
            <dx:ASPxTextBox ID="tbWidth" runat="server" />
            <asp:Literal ID="LtlChartHeight" runat="server" Text="Height" />
            <dx:ASPxTextBox ID="tbHeight" runat="server" />
            <dx:ASPxCheckBox ID="cbShowGrid" runat="server" Text="Grid lines" />
            <dx:ASPxCheckBox ID="cbShowLegend" runat="server" Text="Legend" />
            <dx:ASPxCheckBox ID="cbColumnTotals" runat="server" Text="Column totals" />
            <dx:ASPxCheckBox ID="cbRowTotals" runat="server" Text="Row totals" />
            <dx:ASPxCheckBox ID="cbShowPointLabels" runat="server" Text="Point labels" />
            <asp:Button ID="btnSaveChart" runat="server" Text="Apply" OnClientClick="pivotChart.PerformCallback(''); puChartOptions.Hide(); return false;" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClientClick="puChartOptions.Hide(); return false;" />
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
<asp:HiddenField ID="hdnReportChangedHeader" runat="server" Value="The report's columns have changed since this layout was saved." />
