<%@ Page Language="C#" AutoEventWireup="true" Inherits="Portals.Shared.ReportEnabler.BaseReportPage" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="B1ClientEnabler.Core" Namespace="B1ClientEnabler.Core.UI" TagPrefix="b1" %>
<%-- The report viewer (~/reporting/viewer.aspx?TYPE=G|P|C&QUERY=<portal query>&b1datauri=...&name=...,
     the links reportmenu.ascx makes). The page loads griditem.ascx or pivotitem.ascx from the
     folder ReportControlURL names (default ~/reporting/). Its master page is MasterPageFile's
     (default ~/QueryPortalTool.Master), with the content placeholder MainContent.
     The enabler's stored queries it reads: _QPT_QUERY_CONFIG (the report's layouts, custom
     parameters, their choices and saved values, and query parameters, in that table order),
     _QPT_QUERY_LINKS (the document links), _QPT_OBS_LAYOUTS, and _QPT_DELETE_LAYOUTS. --%>
<asp:Content ID="ReportContent" ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <b1:B1DataSource ID="B1ReportQuery" runat="server" ReadFromURL="false" />
    <b1:B1DataSource ID="B1CustomParamsValues" runat="server" ReadFromURL="false" URI="/query/{0}{1}.aspx?format=dataset" />
    <b1:B1DataSource ID="B1QueryLinks" runat="server" ReadFromURL="false" URI="/query/_QPT_QUERY_LINKS.aspx?format=dataset&amp;[@QUERY]" />
    <b1:B1DataSource ID="B1QueryConfig" runat="server" ReadFromURL="false" URI="/query/_QPT_QUERY_CONFIG.aspx?format=dataset&amp;[@QUERY]&amp;[@TYPE]&amp;[@name]" />
    <b1:B1DataSource ID="B1DeleteAllLayoutsByQuery" runat="server" ReadFromURL="false" URI="/query/_QPT_DELETE_LAYOUTS.aspx?format=dataset&amp;[@QUERY]&amp;[@TYPE]&amp;[@name]" />
    <b1:B1DataSource ID="B1NamedLayoutsAll" runat="server" ReadFromURL="false" />
    <asp:Literal ID="ltlReportViewer" runat="server" />
    <h2><asp:Label ID="lblTitle" runat="server" /></h2>
    <asp:Panel ID="errorPanel" runat="server" Visible="false" CssClass="report-error">
        <asp:Label ID="lblError" runat="server" />
    </asp:Panel>
    <asp:Panel ID="queryError" runat="server" Visible="false" CssClass="report-error" />
    <asp:Panel ID="reportPanel" runat="server" />
    <dx:ASPxPopupControl ID="ObsoletePopup" runat="server" ClientInstanceName="ObsoletePopup" HeaderText="Saved layouts">
        <ContentCollection>
            <dx:PopupControlContentControl ID="Content" runat="server">
                <asp:Literal ID="ltlReset" runat="server" Text="The report has changed since its layouts were saved; they have been reset." />
            </dx:PopupControlContentControl>
        </ContentCollection>
    </dx:ASPxPopupControl>
    <asp:Literal ID="xpathLiteral" runat="server" Visible="false" Text="The report parameter {0} has no XPath." />
    <asp:Literal ID="errorLiteral" runat="server" Visible="false" Text="The report could not be read." />
    <asp:Literal ID="ltlSharedLayouts" runat="server" Visible="false" Text="Shared layouts" />
    <asp:Literal ID="ltlMyLayouts" runat="server" Visible="false" Text="My layouts" />
    <asp:Literal ID="ltlUntitled" runat="server" Visible="false" Text="Untitled" />
</asp:Content>
