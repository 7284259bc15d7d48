<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="B1CustomerPortal.PaymentDetails" %>
<%@ Register TagPrefix="cp" TagName="RelatedDocuments" Src="~/controls/RelatedDocuments.ascx" %>
<%@ Register TagPrefix="cp" TagName="EmailDocument" Src="~/controls/EmailDocument.ascx" %>
<asp:Content ID="mainContent" ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h1><asp:Literal ID="ltlTitle" runat="server" Text="Payment" /></h1>
    <h2><asp:Literal ID="ltlHeader" runat="server" Text="Payment details" /></h2>
    <ul class="doc-actions">
        <li><asp:HyperLink ID="print" runat="server" Text="Print" Target="_blank" /></li>
        <li id="liEmailDocViewer" runat="server"><asp:HyperLink ID="hlEmailDocument" runat="server" NavigateUrl="#" Text="E-mail" /></li>
    </ul>
    <asp:Literal ID="ltlTitleHeader" runat="server" />
    <asp:Literal ID="Literal4" runat="server" />
    <b1:B1Xml ID="order" runat="server" TransformSource="~/xslt/Payment.xslt" UserSecurityTestXPath="BOM/BO/BusinessPartners/row/CardCode"
        DataSecurityTestXPath="BOM/BO/Payments/row/CardCode" />
    <cp:RelatedDocuments ID="gridDocuments" runat="server" />
    <cp:EmailDocument ID="emailDocument" runat="server" />
    <asp:HiddenField ID="hdnCardCode" runat="server" />
    <asp:HiddenField ID="hdnDocEntry" runat="server" />
    <asp:HiddenField ID="hdnDocNum" runat="server" />
    <asp:HiddenField ID="hdnDocType" runat="server" />
    <asp:HiddenField ID="hdnContext" runat="server" />
    <asp:HiddenField ID="hdnIsAttachmentEnabled" runat="server" />
</asp:Content>
