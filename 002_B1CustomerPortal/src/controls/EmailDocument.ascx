<%@ Control Language="C#" Inherits="Portal.Shared.Controls.EmailDocument" %>
<div class="email-document" data-url="<%= ResolveUrl("~/DocumentEmail/EmailDocument") %>">
    <input type="hidden" name="DocumentSessionKey" value="<%= HttpUtility.HtmlAttributeEncode(DocumentSessionKey) %>" />
</div>
