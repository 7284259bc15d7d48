<%@ Application Codebehind="Global.aspx.cs" Inherits="B1ServerWeb.Global" Language="C#" %>
