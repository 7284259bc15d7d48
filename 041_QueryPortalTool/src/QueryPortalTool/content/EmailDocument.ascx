<%@ Control Language="C#" Inherits="Portal.Shared.Controls.EmailDocument" %>
<%-- The document e-mail dialog: the document viewer stored the shown document under
     DocumentSessionKey; the dialog posts it to the document e-mail controller (034). --%>
<div class="email-document" data-document-session-key="<%: DocumentSessionKey %>"
     data-email-url="<%: ResolveUrl("~/DocumentEmail/Index") %>"></div>
