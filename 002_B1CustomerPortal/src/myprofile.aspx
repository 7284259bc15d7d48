<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="B1CustomerPortal.MyProfile" %>
<asp:Content ID="mainContent" ContentPlaceHolderID="MainContent" runat="server">
    <b1:B1Validator ID="B1Validator1" runat="server" />
    <h1><asp:Literal ID="ltlTitle" runat="server" Text="My profile" /></h1>
    <h2><asp:Literal ID="ltlYourProfile" runat="server" Text="Your profile" /></h2>
    <b1:B1Xml ID="businessPartners" runat="server" TransformSource="~/xslt/BusinessPartner.xslt" URI="/object/display/oBusinessPartners/[@CARDCODE].aspx"
        UserProfileXpathParameter="CARDCODE='BOM/BO/BusinessPartners/row/CardCode'" />
    <dx:ASPxButton ID="btnChangePassword" runat="server" Text="Change password" OnClick="ChangePassword" />
</asp:Content>
