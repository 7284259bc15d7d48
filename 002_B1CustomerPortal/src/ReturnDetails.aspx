<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="B1CustomerPortal.ReturnDetails" %>
<%@ Register TagPrefix="cp" TagName="EmailDocument" Src="~/controls/EmailDocument.ascx" %>
<asp:Content ID="mainContent" ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h1><asp:Literal ID="ltlTitle" runat="server" Text="Return" /></h1>
    <ul class="doc-actions">
        <li><asp:HyperLink ID="print" runat="server" Text="Print" Target="_blank" /></li>
        <li id="liEmailDocViewer" runat="server"><asp:HyperLink ID="hlEmailDocument" runat="server" NavigateUrl="#" Text="E-mail" /></li>
    </ul>
    <asp:Literal ID="ltlTitleHeader" runat="server" />
    <b1:B1Xml ID="order" runat="server" TransformSource="~/xslt/Document.xslt" UserSecurityTestXPath="BOM/BO/BusinessPartners/row/CardCode"
        DataSecurityTestXPath="BOM/BO/Documents/row/CardCode" />
    <cp:EmailDocument ID="emailDocument" runat="server" />
    <asp:HiddenField ID="hdnCardCode" runat="server" />
    <asp:HiddenField ID="hdnDocEntry" runat="server" />
    <asp:HiddenField ID="hdnDocNum" runat="server" />
    <asp:HiddenField ID="hdnDocType" runat="server" />
</asp:Content>
