<%@ Control Language="C#" Inherits="B1CustomerPortal.content.additionalPaymentInfoContent" %>
<p>Payments are applied to the documents you select.</p>
