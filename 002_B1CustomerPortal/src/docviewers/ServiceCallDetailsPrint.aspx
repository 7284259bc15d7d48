<%@ Page Language="C#" Inherits="B1CustomerPortal.ServiceCallDetailsPrint" %>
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
        <b1:B1Xml ID="order" runat="server" TransformSource="~/xslt/ServiceCall.xslt" UserSecurityTestXPath="BOM/BO/BusinessPartners/row/CardCode"
        DataSecurityTestXPath="NewDataSet/Table/customer" URI="/query/CP/ServiceCallDetails.aspx?format=dataset&[@callID]" />
        <b1:B1DataSource ID="LoadingData" runat="server" URI="/query/CP/ServiceCallActivities.aspx?format=dataset&[@callID]" />
    </form>
</body>
</html>
