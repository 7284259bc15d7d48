<%@ Control Language="C#" Inherits="B1CustomerPortal.content.indexMainContent" %>
<p>Welcome to the customer portal.</p>
