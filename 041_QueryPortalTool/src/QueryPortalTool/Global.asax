<%@ Application Codebehind="Global.asax.cs" Inherits="QueryPortalTool.Global" Language="C#" %>
