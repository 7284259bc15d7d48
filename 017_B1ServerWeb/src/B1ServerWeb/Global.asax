<%@ Application Codebehind="Global.asax.cs" Inherits="B1ServerWeb.Global" Language="C#" %>
