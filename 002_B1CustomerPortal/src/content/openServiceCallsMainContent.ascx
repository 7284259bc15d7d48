<%@ Control Language="C#" Inherits="B1CustomerPortal.content.openServiceCallsMainContent" %>
<asp:Literal ID="ltlOpenServiceCallsMain" runat="server" Text="Your open service calls." />
<asp:Literal ID="ltlClosedServiceCalls" runat="server" Text="Closed service calls" />
