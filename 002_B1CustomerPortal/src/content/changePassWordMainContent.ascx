<%@ Control Language="C#" Inherits="B1CustomerPortal.content.changePassWordMainContent" %>
<p>Choose a new password.</p>
