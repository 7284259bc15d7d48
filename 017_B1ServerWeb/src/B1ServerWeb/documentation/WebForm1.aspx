<%@ Page Title="Documentation" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="webform1.aspx.cs" Inherits="B1ServerWeb.documentation.WebForm1" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p>Requests take the form http://{host}/{company}/{request type}/....aspx, for example
        /SBODEMO/object/display/oItems/A100.aspx or /SBODEMO/query/MyQuery.aspx.</p>
</asp:Content>
