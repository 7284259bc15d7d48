<%@ Control Language="C#" Inherits="B1CustomerPortal.content.openquotesMainContent" %>
<asp:Literal ID="ltlOpenQuotesMain" runat="server" Text="Your open quotes." />
