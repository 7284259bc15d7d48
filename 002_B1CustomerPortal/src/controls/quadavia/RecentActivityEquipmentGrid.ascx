<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.quadavia.RecentActivityEquipmentGrid" %>
<h3><asp:Literal ID="Literal2" runat="server" Text="Equipment" /></h3>
<dx:ASPxGridView ID="equipmentGrid" runat="server" AutoGenerateColumns="true" />
