<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="B1CustomerPortal.NotAuth" %>
<asp:Content ID="mainContent" ContentPlaceHolderID="MainContent" runat="server">
    <h1><asp:Literal ID="ltlTitle" runat="server" Text="Not authorized" /></h1>
    <dx:ASPxRoundPanel ID="rpReadOnlyError" runat="server" HeaderText="Access denied">
        <PanelCollection>
            <dx:PanelContent ID="errPanel" runat="server">
                <asp:Literal ID="ltlNotAuth" runat="server" Text="You are not authorized to view this page." />
            </dx:PanelContent>
        </PanelCollection>
    </dx:ASPxRoundPanel>
</asp:Content>
