<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="B1CustomerPortal.BasePage" %>
<%@ Register TagPrefix="cp" TagName="BalancePayNow" Src="~/controls/BalancePayNow.ascx" %>
<%@ Register TagPrefix="cp" TagName="RecentActivity" Src="~/controls/RecentActivity.ascx" %>
<%@ Register TagPrefix="cp" TagName="indexMainContent" Src="~/content/indexMainContent.ascx" %>
<%@ Register TagPrefix="cp" TagName="indexRightContent" Src="~/content/indexRightContent.ascx" %>
<asp:Content ID="mainContent" ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <cp:indexMainContent ID="indexMain" runat="server" />
    <cp:BalancePayNow ID="balancePayNow" runat="server" />
    <cp:RecentActivity ID="recentActivity" runat="server" />
    <cp:indexRightContent ID="indexRight" runat="server" />
</asp:Content>
