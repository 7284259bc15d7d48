<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="B1CustomerPortal.QuoteDetails" %>
<%@ Register TagPrefix="cp" TagName="DocViewerButtons" Src="~/controls/DocViewerButtons.ascx" %>
<%@ Register TagPrefix="cp" TagName="EmailDocument" Src="~/controls/EmailDocument.ascx" %>
<asp:Content ID="mainContent" ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h1><asp:Literal ID="ltlTitle" runat="server" Text="Quote" /></h1>
    <b1:B1SecurityPanel ID="spAddToOrder" runat="server">
        <cp:DocViewerButtons ID="orderButtons" runat="server" />
    </b1:B1SecurityPanel>
    <ul class="doc-actions">
        <li><asp:HyperLink ID="hlPrint" runat="server" Text="Print" Target="_blank" /></li>
        <li id="liEmailDocViewer" runat="server"><asp:HyperLink ID="hlEmailDocument" runat="server" NavigateUrl="#" Text="E-mail" /></li>
    </ul>
    <asp:Literal ID="Literal3" runat="server" />
    <asp:Literal ID="Literal4" runat="server" />
    <b1:B1DataSource ID="isEditable" runat="server" URI="/query/CP/QuoteIsEditable.aspx?format=dataset&[@docEntry]" />
    <b1:B1Xml ID="order" runat="server" TransformSource="~/xslt/Document.xslt" UserSecurityTestXPath="BOM/BO/BusinessPartners/row/CardCode"
        DataSecurityTestXPath="BOM/BO/Documents/row/CardCode" />
    <cp:EmailDocument ID="emailDocument" runat="server" />
    <asp:HiddenField ID="hdnCardCode" runat="server" />
    <asp:HiddenField ID="hdnDocEntry" runat="server" />
    <asp:HiddenField ID="hdnDocNum" runat="server" />
    <asp:HiddenField ID="hdnDocType" runat="server" />
    <asp:HiddenField ID="hdnContext" runat="server" />
    <asp:HiddenField ID="hdnIsAttachmentEnabled" runat="server" />
    Customer reference: <asp:TextBox ID="txtCustRefNo" runat="server" ReadOnly="true" /><br />
    Approval note: <asp:TextBox ID="txtApprovedNote" runat="server" ReadOnly="true" TextMode="MultiLine" />
</asp:Content>
