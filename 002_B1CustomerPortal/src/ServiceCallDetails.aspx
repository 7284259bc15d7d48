<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="B1CustomerPortal.ServiceCallDetails" %>
<%@ Register TagPrefix="cp" TagName="EmailDocument" Src="~/controls/EmailDocument.ascx" %>
<asp:Content ID="mainContent" ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h1><asp:Literal ID="ltlTitle" runat="server" Text="Service call" /></h1>
    <ul class="doc-actions">
        <li><asp:HyperLink ID="hlPrint" runat="server" Text="Print" Target="_blank" /></li>
        <li id="liEmailDocViewer" runat="server"><asp:HyperLink ID="hlEmailDocument" runat="server" NavigateUrl="#" Text="E-mail" /></li>
    </ul>
    <h2><asp:Literal ID="ltlHeader" runat="server" Text="Service call details" /></h2>
    <b1:B1Xml ID="order" runat="server" TransformSource="~/xslt/ServiceCall.xslt" UserSecurityTestXPath="BOM/BO/BusinessPartners/row/CardCode"
        DataSecurityTestXPath="NewDataSet/Table/customer" URI="/query/CP/ServiceCallDetails.aspx?format=dataset&[@callID]" />
    <h3><asp:Literal ID="ltlRelated" runat="server" Text="Related activities" /></h3>
    <b1:B1DataSource ID="LoadingData" runat="server" URI="/query/CP/ServiceCallActivities.aspx?format=dataset&[@callID]" />
    <dx:ASPxGridView ID="gridRelatedActs" runat="server" AutoGenerateColumns="true" OnDataBinding="grid_DataBinding" />
    <cp:EmailDocument ID="emailDocument" runat="server" />
    <asp:HiddenField ID="hdnCardCode" runat="server" />
    <asp:HiddenField ID="hdnDocEntry" runat="server" />
    <asp:HiddenField ID="hdnDocNum" runat="server" />
    <asp:HiddenField ID="hdnDocType" runat="server" />
</asp:Content>
