<%@ Control Language="C#" Inherits="B1CustomerPortal.content.openordersMainContent" %>
<asp:Literal ID="ltlOpenOrdersMain" runat="server" Text="Your open orders." />
