<%@ Control Language="C#" Inherits="B1CustomerPortal.content.closedServiceCallsMainContent" %>
<p>Your closed service calls.</p>
