<%@ Application Language="C#" Inherits="B1CustomerPortal.Global" %>
