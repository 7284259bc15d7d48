<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.AddressSelection" %>
<b1:B1DataSource ID="LoadingData" runat="server" URI="/query/CP/BPAddresses.aspx?format=dataset&[@CARDCODE]"
    UserProfileXpathParameter="CARDCODE='BOM/BO/BusinessPartners/row/CardCode'" />
<div class="address-selection">
    <dx:ASPxComboBox ID="addressList" runat="server" TextField="Address" ValueField="Address" ValueType="System.String" />
    <dx:ASPxCallbackPanel ID="addressDetails" runat="server" OnCallback="AddressBound">
        <PanelCollection>
            <dx:PanelContent ID="staticAddress" runat="server">
                <div class="address">
                    <asp:Literal ID="name" runat="server" /><br />
                    <asp:Literal ID="street" runat="server" /> <asp:Literal ID="block" runat="server" /><br />
                    <asp:Literal ID="city" runat="server" /> <asp:Literal ID="state" runat="server" /> <asp:Literal ID="zip" runat="server" /><br />
                    <asp:Literal ID="country" runat="server" />
                </div>
            </dx:PanelContent>
        </PanelCollection>
    </dx:ASPxCallbackPanel>
    <dx:ASPxCallbackPanel ID="addressEdit" runat="server" OnCallback="AddressEditBound">
        <PanelCollection>
            <dx:PanelContent ID="editableAddress" runat="server">
                <asp:Literal ID="ltlStreetAddress" runat="server" Text="Street" /> <asp:TextBox ID="tbStreet" runat="server" /><br />
                <asp:Literal ID="ltlCity" runat="server" Text="City" /> <asp:TextBox ID="tbCity" runat="server" /><br />
                <asp:Literal ID="ltlState" runat="server" Text="State" />
                <dx:ASPxComboBox ID="ddlAddressState" runat="server" TextField="Name" ValueField="Code" ValueType="System.String" /><br />
                <asp:Literal ID="ltlCountry" runat="server" Text="Country" />
                <dx:ASPxComboBox ID="ddlAddressCountry" runat="server" TextField="Name" ValueField="Code" ValueType="System.String" /><br />
                <asp:Literal ID="ltlZip" runat="server" Text="Zip" /> <asp:TextBox ID="tbZip" runat="server" />
            </dx:PanelContent>
        </PanelCollection>
    </dx:ASPxCallbackPanel>
</div>
