<%@ Page Language="C#" MasterPageFile="~/QueryPortalTool.Master" AutoEventWireup="true" CodeBehind="DeliveryDetails.aspx.cs" Inherits="QueryPortalTool.DeliveryDetails" %>
<%@ Register TagPrefix="qp" TagName="EmailDocument" Src="~/content/EmailDocument.ascx" %>
<asp:Content ContentPlaceHolderID="TitleText" runat="server"><asp:Literal ID="ltlTitle" runat="server" Text="<%$ Resources:AppStrings, BreadcrumbDeliveryDetails %>" /></asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h2><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:AppStrings, BreadcrumbDeliveryDetails %>" /></h2>
    <p><asp:Literal ID="Literal16" runat="server" /></p>
    <b1:B1SecurityPanel ID="deliverySigNav" runat="server" AllowedRoles="Delivery">
        <a href="#signature"><asp:Literal ID="Literal5" runat="server" Text="Signature" /></a>
        <asp:Literal ID="Literal4" runat="server" />
    </b1:B1SecurityPanel>
    <p><asp:Literal ID="Literal14" runat="server" /></p>
    <ul class="docviewer-buttons">
        <li id="liEmailDocViewer" runat="server"><asp:HyperLink ID="hlEmailDocument" runat="server" NavigateUrl="javascript:showDocumentEmail()"><asp:Literal ID="Literal15" runat="server" Text="<%$ Resources:AppStrings, LblEmailSendTo %>" /></asp:HyperLink></li>
    </ul>
    <b1:B1Xml ID="order" runat="server" TransformSource="~/xslt/DeliveryDetails.xslt" />
    <b1:B1SecurityPanel ID="deliverySig" runat="server" AllowedRoles="Delivery">
        <div id="signature" class="signature">
            <h3><asp:Literal ID="Literal6" runat="server" Text="Signature" /></h3>
            <p><asp:Literal ID="Literal7" runat="server" Text="Name" /> <asp:Literal ID="Literal8" runat="server" /></p>
            <p><asp:Literal ID="Literal9" runat="server" Text="Date" /> <asp:Literal ID="Literal10" runat="server" /></p>
            <p><asp:Literal ID="Literal11" runat="server" /> <asp:Literal ID="Literal12" runat="server" /></p>
            <p><asp:Literal ID="Literal2" runat="server" /> <asp:Literal ID="Literal13" runat="server" /> <asp:Literal ID="Literal3" runat="server" /></p>
        </div>
    </b1:B1SecurityPanel>
    <qp:EmailDocument ID="emailDocument" runat="server" />
    <asp:HiddenField ID="hdnCardCode" runat="server" />
    <asp:HiddenField ID="hdnDocEntry" runat="server" />
    <asp:HiddenField ID="hdnDocNum" runat="server" />
    <asp:HiddenField ID="hdnDocType" runat="server" />
    <asp:HiddenField ID="hdnDocOwner" runat="server" />
</asp:Content>
