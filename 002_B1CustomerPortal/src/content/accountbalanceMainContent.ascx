<%@ Control Language="C#" Inherits="B1CustomerPortal.content.accountbalanceMainContent" %>
<asp:Literal ID="ltlAcctBalanceContent" runat="server" Text="Your account balance and open items." />
