<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.quadavia.ServiceCallEquipment" %>
<div class="service-call-equipment" data-insid="<%= U_insID %>">
    <input type="hidden" id="hiddenInternalSSN" runat="server" />
    <input type="hidden" id="hiddenManufacturSSN" runat="server" />
    <input type="hidden" id="hiddenItemCode" runat="server" />
    <input type="hidden" id="hiddenTechnicianCode" runat="server" />
    <input type="hidden" id="hiddenBPTerritory" runat="server" />
    <input type="hidden" id="hiddenContractID" runat="server" />
    <input type="hidden" id="hiddenBillToCode" runat="server" />
    <input type="hidden" id="hiddenBillToStreet" runat="server" />
    <input type="hidden" id="hiddenBillToStreetNo" runat="server" />
    <input type="hidden" id="hiddenBillToCity" runat="server" />
    <input type="hidden" id="hiddenBillToZip" runat="server" />
    <input type="hidden" id="hiddenBillToState" runat="server" />
    <input type="hidden" id="hiddenBillToCountry" runat="server" />
    <input type="hidden" id="hiddenShipToCode" runat="server" />
    <input type="hidden" id="hiddenShipToStreet" runat="server" />
    <input type="hidden" id="hiddenShipToStreetNo" runat="server" />
    <input type="hidden" id="hiddenShipToCity" runat="server" />
    <input type="hidden" id="hiddenShipToZip" runat="server" />
    <input type="hidden" id="hiddenShipToState" runat="server" />
    <input type="hidden" id="hiddenShipToCountry" runat="server" />
    <input type="hidden" id="hiddenEquipmentShipToCode" runat="server" />
    <input type="hidden" id="hiddenEquipmentStreet" runat="server" />
    <input type="hidden" id="hiddenEquipmentStreetNo" runat="server" />
    <input type="hidden" id="hiddenEquipmentCity" runat="server" />
    <input type="hidden" id="hiddenEquipmentZip" runat="server" />
    <input type="hidden" id="hiddenEquipmentState" runat="server" />
    <input type="hidden" id="hiddenEquipmentCountry" runat="server" />
    <input type="hidden" id="hiddenContactName" runat="server" />
    <input type="hidden" id="hiddenInstLoc" runat="server" />
    <asp:Label ID="Label1" runat="server" Text="Equipment type" /> <asp:Label ID="lblEquipmentType" runat="server" /><br />
    <asp:Label ID="Label6" runat="server" Text="Equipment address" /> <asp:Label ID="lblEquipmentAddress" runat="server" /><br />
    <asp:Label ID="Label7" runat="server" /> <asp:Label ID="Label8" runat="server" />
</div>
