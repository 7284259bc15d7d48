<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="DocViewerButtons.ascx.cs" Inherits="QueryPortalTool.content.DocViewerButtons" %>
<ul class="docviewer-buttons">
    <li id="liActivities" runat="server"><a href="#activities"><asp:Literal ID="Literal15" runat="server" Text="<%$ Resources:AppStrings, LblActivity %>" /></a></li>
    <li id="liEmailDocViewer" runat="server"><asp:HyperLink ID="hlEmailDocument" runat="server" NavigateUrl="javascript:showDocumentEmail()" Text="<%$ Resources:AppStrings, LblEmailSendTo %>" /></li>
    <li id="liCopyToDD" runat="server" class="dropdown">
        <asp:Literal ID="copyoptionslbl" runat="server" Text="Copy" />
        <ul>
            <li id="liCopyToOrder" runat="server"><asp:HyperLink ID="hlCopyToOrder" runat="server" NavigateUrl="~/orderpad/copytoorder.cshtml?type={0}&amp;id={1}&amp;isDraft={2}"><asp:Literal ID="copytoomobile" runat="server" Text="" /><asp:Literal ID="copytoorderlbl" runat="server" Text="Copy to order" /></asp:HyperLink></li>
            <li id="liCopyToQuote" runat="server"><asp:HyperLink ID="hlCopyToQuote" runat="server" NavigateUrl="~/orderpad/copytoquote.cshtml?type={0}&amp;id={1}&amp;isDraft={2}"><asp:Literal ID="copytoomobileq" runat="server" Text="" /><asp:Literal ID="copytoquotelbl" runat="server" Text="Copy to quote" /></asp:HyperLink></li>
            <li><asp:HyperLink ID="h1CopyOrderAltCustomer" runat="server"><asp:Literal ID="copytoomobilealt" runat="server" Text="" /><asp:Literal ID="copytoorderaltlbl" runat="server" Text="Copy to order for another customer" /></asp:HyperLink></li>
            <li><asp:HyperLink ID="h1CopyQuoteAltCustomer" runat="server"><asp:Literal ID="copytoomobilealtq" runat="server" Text="" /><asp:Literal ID="copytoquotealtlbl" runat="server" Text="Copy to quote for another customer" /></asp:HyperLink></li>
        </ul>
    </li>
    <li id="liEditOrder" runat="server" visible="false"><asp:HyperLink ID="hlEditOrder" runat="server" Visible="false" NavigateUrl="~/orderpad/update.cshtml?type={0}&amp;docEntry={1}&amp;isDraft={2}" Text="Edit" /></li>
    <li><asp:HyperLink ID="hlMakeRefill" runat="server" NavigateUrl="javascript:makeRefill()" Text="Make refill" /></li>
    <li><asp:HyperLink ID="hlClearRefill" runat="server" NavigateUrl="javascript:clearRefill()" Text="Clear refill" /></li>
    <li><asp:HyperLink ID="hlCancelDoc" runat="server" NavigateUrl="javascript:showCancelDocument()" Visible="false" Text="Cancel" /></li>
</ul>
<div id="cancelDocument" class="modal" style="display:none">
    <h3><asp:Literal ID="LblCancelOrderTitle" runat="server" Text="Cancel document" /></h3>
    <p><asp:Literal ID="Literal1" runat="server" Text="" /><asp:Literal ID="LblCancellingOrderConfirm" runat="server" Text="Do you want to cancel this document?" /></p>
    <p><asp:Literal ID="Literal10" runat="server" Text="" /><asp:Literal ID="Literal11" runat="server" Text="" /></p>
    <p><asp:Literal ID="Literal2" runat="server" Text="" /><asp:Literal ID="Literal13" runat="server" Text="" /><asp:Literal ID="Literal3" runat="server" Text="" /></p>
</div>
<asp:HiddenField ID="hdnCardCode" runat="server" />
<asp:HiddenField ID="hdnDocEntry" runat="server" />
<asp:HiddenField ID="hdnDocNum" runat="server" />
<asp:HiddenField ID="hdnDocType" runat="server" />
<asp:HiddenField ID="hdnDocOwner" runat="server" />
<asp:HiddenField ID="hdnIsOrder" runat="server" />
<b1:B1DataSource ID="isOrderEditable" runat="server" URI="/query/QueryPortal/IsOrderEditable.aspx?[@docEntry]&amp;[@CardCode]&amp;format=dataset" SessionParameters="docEntry='';CardCode=''" />
<b1:B1DataSource ID="isQuoteEditable" runat="server" URI="/query/QueryPortal/IsQuoteEditable.aspx?[@docEntry]&amp;[@CardCode]&amp;format=dataset" SessionParameters="docEntry='';CardCode=''" />
<b1:B1DataSource ID="isOrderCancelable" runat="server" URI="/query/QueryPortal/IsOrderCancelable.aspx?[@docEntry]&amp;[@CardCode]&amp;format=dataset" SessionParameters="docEntry='';CardCode=''" />
<b1:B1DataSource ID="isQuoteCancelable" runat="server" URI="/query/QueryPortal/IsQuoteCancelable.aspx?[@docEntry]&amp;[@CardCode]&amp;format=dataset" SessionParameters="docEntry='';CardCode=''" />
<b1:B1DataSource ID="hasAccess" runat="server" URI="/query/QueryPortal/SalesPersonHasAccess.aspx?[@SlpCode]&amp;[@CardCode]&amp;format=dataset" SessionParameters="SlpCode='';CardCode=''" />
