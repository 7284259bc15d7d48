<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="MobileFullScreen.ascx.cs" Inherits="QueryPortalTool.content.MobileFullScreen" %>
<asp:Button ID="enable" runat="server" Text="Full screen" OnClick="EnableFullScreen" CausesValidation="false" />
<asp:Button ID="disable" runat="server" Text="Exit full screen" OnClick="DisableFullScreen" CausesValidation="false" />
