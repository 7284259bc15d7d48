<%@ Control Language="C#" Inherits="B1CustomerPortal.content.errorpageMainContent" %>
<h2><asp:Literal ID="ltlErrorHeader" runat="server" Text="An error occurred" /></h2>
<p><asp:Literal ID="ltlError" runat="server" Text="The page could not be shown." /></p>
<p><asp:Literal ID="ltlSupportPhone" runat="server" Text="Please contact support." /></p>
<p><asp:Literal ID="ltlEmail" runat="server" Text="E-mail: " /><asp:HyperLink ID="hlSupportMail" runat="server" /></p>
<p><asp:Literal ID="ltlThankYou" runat="server" Text="Thank you." /></p>
