<%@ Page Title="Metadata generation" Language="C#" MasterPageFile="~/B1ServerWeb.Master" AutoEventWireup="true" CodeBehind="MetaDataGeneration.aspx.cs" Inherits="B1ServerWeb.MetaDataGeneration" %>
<asp:Content ContentPlaceHolderID="head" runat="server">
    <style>
        .Initial { background: #eee; } .Clicked { background: #9cf; } .Completed { background: #9c9; }
        .ActiveTile { padding: 0 4px; } .SelectedTile { padding: 0 4px; font-weight: bold; }
    </style>
    <script type="text/javascript">
        function UploadFile(fileUpload) {
            if (fileUpload.value != '') {
                document.getElementById('<%= btnLoadGrid.ClientID %>').click();
            }
        }
    </script>
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    Company: <asp:DropDownList ID="ddlCompany" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompany_SelectedIndexChanged" />
    <asp:HiddenField ID="hidPreviousCompanyName" runat="server" />
    Saved selection: <asp:FileUpload ID="FileUpload1" runat="server" />
    <asp:Button ID="btnLoadGrid" runat="server" Text="Load selection" OnClick="btnLoadGrid_Click" />
    <asp:Button ID="btnSave" runat="server" Text="Generate installer" OnClick="btnsave_Click" />
    <asp:Label ID="lblmessage" runat="server" />
    <br />
    <asp:Button ID="Tab1" runat="server" Text="Post transaction notice" CssClass="Initial" OnClick="Tab1_Click" />
    <asp:Button ID="Tab2" runat="server" Text="Configuration records" CssClass="Initial" OnClick="Tab2_Click" />
    <asp:Button ID="Tab3" runat="server" Text="Queries" CssClass="Initial" OnClick="Tab3_Click" />
    <asp:Button ID="Tab4" runat="server" Text="Procedures and views" CssClass="Initial" OnClick="Tab4_Click" />
    <asp:Button ID="Tab5" runat="server" Text="UDFs" CssClass="Initial" OnClick="Tab5_Click" />
    <asp:Button ID="Tab6" runat="server" Text="UDTs" CssClass="Initial" OnClick="Tab6_Click" />
    <asp:Button ID="Tab7" runat="server" Text="UDOs" CssClass="Initial" OnClick="Tab7_Click" />
    <asp:Button ID="Tab8" runat="server" Text="Preview" CssClass="Initial" OnClick="Tab8_Click" />
    <asp:MultiView ID="MainView" runat="server">
        <asp:View runat="server">
            Post transaction notice script:<br />
            <asp:TextBox ID="txtPostTrxNotScript" runat="server" TextMode="MultiLine" Rows="15" Columns="120" />
        </asp:View>
        <asp:View runat="server">
            UDT: <asp:DropDownList ID="tbUdtName" runat="server" AutoPostBack="true" DataTextField="Description" DataValueField="TableName" OnSelectedIndexChanged="tbUdtName_SelectedIndexChanged1" />
            <table>
                <tr><th><asp:CheckBox ID="chkGVConfigSourceSelectCheckboxAll" runat="server" /></th><th>Code</th><th>Name</th><th>Overwrite <asp:CheckBox ID="chkGVConfigSourceOverWriteAll" runat="server" /></th></tr>
                <asp:Repeater ID="GVConfigSource" runat="server">
                    <ItemTemplate>
                        <tr><td><asp:CheckBox ID="SelectCheckbox" runat="server" /></td>
                            <td><asp:Literal ID="lblCode" runat="server" Text='<%# Eval("Code") %>' /></td>
                            <td><asp:Literal ID="lblName" runat="server" Text='<%# Eval("Name") %>' /></td>
                            <td><asp:CheckBox ID="chkOverWrite" runat="server" /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
            <asp:Repeater ID="GVConfigSourcePage" runat="server" OnItemCommand="GVConfigSourcePage_ItemCommand">
                <ItemTemplate>
                    <asp:LinkButton runat="server" CommandArgument='<%# Eval("PageNumber") %>' Text='<%# Eval("DisplayName") %>' CssClass='<%# Eval("ClassName") %>' />
                </ItemTemplate>
            </asp:Repeater>
            <asp:Label ID="lblConfigRecEmpty" runat="server" Text="No records." Visible="false" />
            <asp:Button ID="btnAdd" runat="server" Text="Add" Visible="false" OnClick="btnAdd_Click" />
            <table>
                <asp:Repeater ID="GVConfigTarget" runat="server" OnItemCommand="GVConfigTarget_ItemCommand">
                    <ItemTemplate>
                        <tr><td><%# Eval("UDTName") %></td><td><%# Eval("Code") %></td><td><%# Eval("Name") %></td><td><%# Eval("OverWrite") %></td>
                            <td><asp:LinkButton runat="server" Text="remove" CommandName="ItemDelete" CommandArgument='<%# Container.ItemIndex %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
        </asp:View>
        <asp:View runat="server">
            Category: <asp:DropDownList ID="ddlCategory" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCategory_SelectedIndexChanged" />
            <table>
                <tr><th><asp:CheckBox ID="chkGVQuerySourceSelectAll" runat="server" /></th><th>Query</th>
                    <th>Alert <asp:CheckBox ID="chkGVQuerySourceAlertQueryAll" runat="server" /></th>
                    <th>Sample <asp:CheckBox ID="chkGVQuerySourceSampleQueryAll" runat="server" /></th>
                    <th>Remove only <asp:CheckBox ID="chkGVQuerySourceRemoveOnlyAll" runat="server" /></th></tr>
                <asp:Repeater ID="GVQuerySource" runat="server">
                    <ItemTemplate>
                        <tr><td><asp:CheckBox ID="SelectCheckbox" runat="server" /></td>
                            <td><asp:Literal ID="litQName" runat="server" Text='<%# Eval("QName") %>' /></td>
                            <td><asp:CheckBox ID="chkAlertQuery" runat="server" /></td>
                            <td><asp:CheckBox ID="chkSampleQuery" runat="server" /></td>
                            <td><asp:CheckBox ID="chkRemoveOnly" runat="server" /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
            <asp:Button ID="btnQueryAdd" runat="server" Text="Add" Visible="false" OnClick="btnQueryAdd_Click" />
            <table>
                <asp:Repeater ID="GVQueryTarget" runat="server" OnItemCommand="GVQueryTarget_ItemCommand">
                    <ItemTemplate>
                        <tr><td><%# Eval("Category") %></td><td><%# Eval("QName") %></td><td><%# Eval("AlertQuery") %></td><td><%# Eval("SampleQuery") %></td><td><%# Eval("RemoveOnly") %></td>
                            <td><asp:LinkButton runat="server" Text="remove" CommandName="ItemDelete" CommandArgument='<%# Container.ItemIndex %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
        </asp:View>
        <asp:View runat="server">
            <asp:DropDownList ID="ddlSPView" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSPView_SelectedIndexChanged">
                <asp:ListItem Text="Select" Value="" />
                <asp:ListItem Text="Stored procedures" Value="SP" />
                <asp:ListItem Text="Views" Value="V" />
                <asp:ListItem Text="Custom stored procedure" Value="CSP" />
                <asp:ListItem Text="Custom view" Value="CV" />
            </asp:DropDownList>
            Name like: <asp:TextBox ID="txtObjectLike" runat="server" />
            <asp:Button ID="btnSearchObject" runat="server" Text="Search" OnClick="btnSearchObject_Click" />
            <br />
            <asp:Label ID="lblCustomSP" runat="server" Text="Stored procedure script:" Visible="false" />
            <asp:TextBox ID="txtCustomSP" runat="server" TextMode="MultiLine" Rows="10" Columns="120" Visible="false" />
            <asp:Label ID="lblCustomView" runat="server" Text="View script:" Visible="false" />
            <asp:TextBox ID="txtCustomView" runat="server" TextMode="MultiLine" Rows="10" Columns="120" Visible="false" />
            <table>
                <tr><th><asp:CheckBox ID="chkGVSPViewSourceSelectAll" runat="server" /></th><th>Name</th></tr>
                <asp:Repeater ID="GVSPViewSource" runat="server">
                    <ItemTemplate>
                        <tr><td><asp:CheckBox ID="SelectCheckbox" runat="server" /></td>
                            <td><asp:Literal ID="lblName" runat="server" Text='<%# Eval("Name") %>' />
                                <asp:HiddenField ID="hidDefinition" runat="server" Value='<%# Eval("Definition") %>' />
                                <asp:HiddenField ID="hidType" runat="server" Value='<%# Eval("Type") %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
            <asp:Button ID="btnAddSPView" runat="server" Text="Add" Visible="false" OnClick="btnAddSPView_Click" />
            <table>
                <asp:Repeater ID="GVSPViewTarget" runat="server" OnItemCommand="GVSPViewTarget_ItemCommand">
                    <ItemTemplate>
                        <tr><td><%# Eval("Name") %></td><td><%# Eval("Type") %></td>
                            <td><asp:LinkButton runat="server" Text="remove" CommandName="ItemDelete" CommandArgument='<%# Container.ItemIndex %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
        </asp:View>
        <asp:View runat="server">
            Table: <asp:DropDownList ID="ddlUDTUDF" runat="server" AutoPostBack="true" DataTextField="Description" DataValueField="TableName" OnSelectedIndexChanged="ddlUDTUDF_SelectedIndexChanged" />
            or table name: <asp:TextBox ID="tbTableName" runat="server" />
            <asp:Button ID="btnLoadTableUdfs" runat="server" Text="Load" OnClick="btnLoadTableUdfs_Click" />
            <table>
                <tr><th><asp:CheckBox ID="chkGVUDFSourceSelectCheckboxAll" runat="server" /></th><th>Table</th><th>Field</th><th>Remove only <asp:CheckBox ID="chkGVUDFSourceRemoveOnlyAll" runat="server" /></th></tr>
                <asp:Repeater ID="GVUDFSource" runat="server">
                    <ItemTemplate>
                        <tr><td><asp:CheckBox ID="SelectCheckbox" runat="server" />
                                <asp:HiddenField ID="hidTableName" runat="server" Value='<%# Eval("TableName") %>' />
                                <asp:HiddenField ID="hidDescription" runat="server" Value='<%# Eval("Description") %>' /></td>
                            <td><asp:Literal ID="lblB1TableName" runat="server" Text='<%# Eval("B1TableName") %>' /></td>
                            <td><asp:Literal ID="litFieldName" runat="server" Text='<%# Eval("FieldName") %>' /> <%# Eval("Description") %></td>
                            <td><asp:CheckBox ID="RemoveOnly" runat="server" /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
            <asp:Label ID="lblUDFEmpty" runat="server" Text="No UDFs." Visible="false" />
            <asp:Button ID="btnAddUDF" runat="server" Text="Add" Visible="false" OnClick="btnAddUDF_Click" />
            <table>
                <asp:Repeater ID="GVUDFTarget" runat="server" OnItemCommand="GVUDFTarget_ItemCommand">
                    <ItemTemplate>
                        <tr><td><%# Eval("TableName") %></td><td><%# Eval("B1TableName") %></td><td><%# Eval("FieldName") %></td><td><%# Eval("RemoveOnly") %></td>
                            <td><asp:LinkButton runat="server" Text="remove" CommandName="ItemDelete" CommandArgument='<%# Container.ItemIndex %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
        </asp:View>
        <asp:View runat="server">
            <table>
                <tr><th><asp:CheckBox ID="chkGVUDTSourceSelectCheckboxAll" runat="server" /></th><th>Table</th><th>Description</th></tr>
                <asp:Repeater ID="GVUDTSource" runat="server">
                    <ItemTemplate>
                        <tr><td><asp:CheckBox ID="SelectCheckbox" runat="server" /></td>
                            <td><asp:Literal ID="lblName" runat="server" Text='<%# Eval("TableName") %>' /></td>
                            <td><asp:Literal ID="lblDescription" runat="server" Text='<%# Eval("Description") %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
            <asp:Label ID="lblUDTEmpty" runat="server" Text="No UDTs." Visible="false" />
            <asp:Button ID="btnAddUDT" runat="server" Text="Add" Visible="false" OnClick="btnAddUDT_Click" />
            <table>
                <asp:Repeater ID="GVUDTTarget" runat="server" OnItemCommand="GVUDTTarget_ItemCommand">
                    <ItemTemplate>
                        <tr><td><%# Eval("UDTName") %></td><td><%# Eval("Description") %></td>
                            <td><asp:LinkButton runat="server" Text="remove" CommandName="ItemDelete" CommandArgument='<%# Container.ItemIndex %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
        </asp:View>
        <asp:View runat="server">
            <table>
                <tr><th><asp:CheckBox ID="chkGVUDOSourceSelectCheckboxAll" runat="server" /></th><th>Code</th><th>Name</th></tr>
                <asp:Repeater ID="GVUDOSource" runat="server">
                    <ItemTemplate>
                        <tr><td><asp:CheckBox ID="SelectCheckbox" runat="server" /></td>
                            <td><asp:Literal ID="lblName" runat="server" Text='<%# Eval("Code") %>' /></td>
                            <td><asp:Literal ID="lblDescription" runat="server" Text='<%# Eval("Name") %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
            <asp:Button ID="btnAddUDO" runat="server" Text="Add" Visible="false" OnClick="btnAddUDO_Click" />
            <table>
                <asp:Repeater ID="GVUDOTarget" runat="server" OnItemCommand="GVUDOTarget_ItemCommand">
                    <ItemTemplate>
                        <tr><td><%# Eval("UDOName") %></td><td><%# Eval("Description") %></td>
                            <td><asp:LinkButton runat="server" Text="remove" CommandName="ItemDelete" CommandArgument='<%# Container.ItemIndex %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </table>
        </asp:View>
        <asp:View runat="server">
            <asp:Button ID="btnSaveBackUp" runat="server" Text="Save selection" OnClick="btnSaveBackUp_Click" />
            <br />
            <asp:TextBox ID="txtDisplayXML" runat="server" TextMode="MultiLine" Rows="30" Columns="120" />
        </asp:View>
    </asp:MultiView>
</asp:Content>
