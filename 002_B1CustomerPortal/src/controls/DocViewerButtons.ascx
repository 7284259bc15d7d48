<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.DocViewerButtons" %>
<div class="doc-viewer-buttons">
    <asp:HyperLink ID="hlCopyToOrder" runat="server" NavigateUrl="~/OrderPad.aspx" Text="Add to order" />
</div>
