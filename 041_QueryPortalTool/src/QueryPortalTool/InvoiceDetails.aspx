<%@ Page Language="C#" MasterPageFile="~/QueryPortalTool.Master" AutoEventWireup="true" CodeBehind="InvoiceDetails.aspx.cs" Inherits="QueryPortalTool.InvoiceDetails" %>
<%@ Register TagPrefix="qp" TagName="EmailDocument" Src="~/content/EmailDocument.ascx" %>
<asp:Content ContentPlaceHolderID="TitleText" runat="server"><asp:Literal ID="ltlTitle" runat="server" Text="<%$ Resources:AppStrings, LblInvoiceDetailsTitle %>" /></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h2><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:AppStrings, LblInvoiceDetailsTitle %>" /></h2>
    <p><asp:Literal ID="Literal2" runat="server" /> <asp:Literal ID="Literal3" runat="server" /> <asp:Literal ID="Literal4" runat="server" /></p>
    <ul class="docviewer-buttons">
        <li id="liEmailDocViewer" runat="server"><asp:HyperLink ID="hlEmailDocument" runat="server" NavigateUrl="javascript:showDocumentEmail()"><asp:Literal ID="Literal15" runat="server" Text="<%$ Resources:AppStrings, LblEmailSendTo %>" /></asp:HyperLink></li>
    </ul>
    <b1:B1Xml ID="order" runat="server" TransformSource="~/xslt/InvoiceDetails.xslt" />
    <qp:EmailDocument ID="emailDocument" runat="server" />
    <asp:HiddenField ID="hdnCardCode" runat="server" />
    <asp:HiddenField ID="hdnDocEntry" runat="server" />
    <asp:HiddenField ID="hdnDocNum" runat="server" />
    <asp:HiddenField ID="hdnDocType" runat="server" />
    <asp:HiddenField ID="hdnDocOwner" runat="server" />
</asp:Content>
