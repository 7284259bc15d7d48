<%@ Page Language="C#" Inherits="B1CustomerPortal.SalesOrderDetailsPrint" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Print</title>
</head>
<body>
    <form id="mainForm" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
        <h1><asp:Literal ID="ltlHeader" runat="server" /></h1>
        <asp:Literal ID="Literal2" runat="server" />
        <b1:B1Xml ID="order" runat="server" TransformSource="~/xslt/Document.xslt" UserSecurityTestXPath="BOM/BO/BusinessPartners/row/CardCode"
        DataSecurityTestXPath="BOM/BO/Documents/row/CardCode" />
    </form>
</body>
</html>
