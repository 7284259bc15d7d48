<%@ Page Title="Item prices" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="ItemPriceLookup.aspx.cs" Inherits="B1ServerWeb.ItemPriceLookup" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    Company: <asp:DropDownList ID="ddlCompany" runat="server" />
    CardCode: <asp:TextBox ID="tbCardCode" runat="server" />
    ItemCode: <asp:TextBox ID="tbItemCode" runat="server" />
    Quantity: <asp:TextBox ID="tbQuantity" runat="server" />
    Date: <asp:TextBox ID="tbDate" runat="server" />
    <asp:Button ID="btnLookupSinglePrice" runat="server" Text="Look up price" OnClick="btnLookupSinglePrice_Click" />
    <br />
    Multi-price lookup (<asp:LinkButton ID="btnLoadMultiSample" runat="server" Text="load sample" OnClick="btnLoadMultiSample_Click" />):
    <br />
    <asp:TextBox ID="tbItemPriceQuery" runat="server" TextMode="MultiLine" Rows="10" Columns="100" />
    <asp:Button ID="btnLookupMultiPrice" runat="server" Text="Look up prices" OnClick="btnLookupMultiPrice_Click" />
    <br />
    URL: <a id="lnkURL" runat="server"></a>
    <br />
    <asp:TextBox ID="tbResults" runat="server" TextMode="MultiLine" Rows="15" Columns="100" />
    <asp:TextBox ID="tbStatus" runat="server" TextMode="MultiLine" Rows="15" Columns="100" />
</asp:Content>
