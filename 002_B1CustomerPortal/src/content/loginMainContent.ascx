<%@ Control Language="C#" Inherits="B1CustomerPortal.content.loginMainContent" %>
<ul>
    <li><asp:Literal ID="hlFirst" runat="server" Text="View your orders, invoices and payments." /></li>
    <li><asp:Literal ID="hlSecond" runat="server" Text="Print and e-mail your documents." /></li>
    <li><asp:Literal ID="hlThird" runat="server" Text="Pay open invoices." /></li>
    <li><asp:Literal ID="hlFourth" runat="server" Text="Open service calls." /></li>
</ul>
