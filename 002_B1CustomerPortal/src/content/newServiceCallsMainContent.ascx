<%@ Control Language="C#" Inherits="B1CustomerPortal.content.newServiceCallsMainContent" %>
<asp:Literal ID="ltlServerCallsMain" runat="server" Text="Open a new service call." />
