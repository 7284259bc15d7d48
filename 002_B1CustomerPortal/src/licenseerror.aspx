<%@ Page Language="C#" Inherits="B1CustomerPortal.LicenseError" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Licence</title>
</head>
<body>
    <form id="mainForm" runat="server">
        <h1><asp:Literal ID="ltlTitle" runat="server" Text="Licence" /></h1>
        <h2><asp:Literal ID="ltlHeader" runat="server" Text="No licence" /></h2>
        <p><asp:Literal ID="ltlLicenseError" runat="server" Text="The customer portal is not licensed. Please contact your SAP Business One partner." /></p>
    </form>
</body>
</html>
