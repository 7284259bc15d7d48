<%@ Control Language="C#" Inherits="B1CustomerPortal.content.indexRightContent" %>
<asp:Literal ID="ltlRightContent" runat="server" Text="Your recent documents are listed on the left." />
