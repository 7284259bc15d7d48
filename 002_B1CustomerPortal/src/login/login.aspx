<%@ Page Language="C#" Inherits="System.Web.UI.Page" %>
<%@ Register TagPrefix="cp" TagName="loginMainContent" Src="~/content/loginMainContent.ascx" %>
<%@ Register TagPrefix="cp" TagName="loginRightContent" Src="~/content/loginRightContent.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Customer Portal - Log in</title>
</head>
<body>
    <form id="loginForm" runat="server">
        <b1:B1DataSource ID="LoginData" runat="server" />
        <b1:B1Login ID="b1Login" runat="server" XMLDataSourceID="LoginData" DestinationPageUrl="~/index.aspx">
            <LayOutTemplate>
                <asp:Literal ID="FailureText" runat="server" />
                <p>User name <asp:TextBox ID="UserName" runat="server" /></p>
                <p>Password <asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
                <asp:Button ID="loginBtn" runat="server" Text="Log in" />
            </LayOutTemplate>
        </b1:B1Login>
        <cp:loginMainContent ID="loginMain" runat="server" />
        <cp:loginRightContent ID="loginRight" runat="server" />
    </form>
</body>
</html>
