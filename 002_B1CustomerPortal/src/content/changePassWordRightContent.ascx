<%@ Control Language="C#" Inherits="B1CustomerPortal.content.changePassWordRightContent" %>
<%@ Register TagPrefix="cp" TagName="indexRightContent" Src="~/content/indexRightContent.ascx" %>
<cp:indexRightContent ID="rightb1content" runat="server" />
