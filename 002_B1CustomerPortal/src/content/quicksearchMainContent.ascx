<%@ Control Language="C#" Inherits="B1CustomerPortal.content.quicksearchMainContent" %>
<asp:Literal ID="ltlSearchMain" runat="server" Text="Documents matching your search." />
