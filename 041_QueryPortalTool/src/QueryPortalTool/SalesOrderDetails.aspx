<%@ Page Language="C#" MasterPageFile="~/QueryPortalTool.Master" AutoEventWireup="true" CodeBehind="SalesOrderDetails.aspx.cs" Inherits="QueryPortalTool.SalesOrderDetails" %>
<%@ Register TagPrefix="qp" TagName="DocViewerButtons" Src="~/content/DocViewerButtons.ascx" %>
<%@ Register TagPrefix="qp" TagName="EmailDocument" Src="~/content/EmailDocument.ascx" %>
<asp:Content ContentPlaceHolderID="TitleText" runat="server"><asp:Literal ID="ltlTitle" runat="server" Text="<%$ Resources:AppStrings, LblSalesOrderDetailsTitle %>" /></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h2><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:AppStrings, LblSalesOrderDetailsTitle %>" /></h2>
    <p><asp:Literal ID="Literal2" runat="server" /> <asp:Literal ID="Literal3" runat="server" /> <asp:Literal ID="Literal4" runat="server" /></p>
    <b1:B1SecurityPanel ID="spAddToOrder" runat="server">
        <qp:DocViewerButtons ID="orderButtons" runat="server" />
    </b1:B1SecurityPanel>
    <b1:B1Xml ID="order" runat="server" TransformSource="~/xslt/SalesOrderDetails.xslt" />
    <qp:EmailDocument ID="emailDocument" runat="server" />
</asp:Content>
