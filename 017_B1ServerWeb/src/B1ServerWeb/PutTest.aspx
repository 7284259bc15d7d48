<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PutTest.aspx.cs" Inherits="B1ServerWeb.PutTest" %>
<!DOCTYPE html>
<html>
<head><title>Upload test</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
