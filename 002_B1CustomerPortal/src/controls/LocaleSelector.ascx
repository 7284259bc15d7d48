<%@ Control Language="C#" Inherits="B1CustomerPortal.controls.LocaleSelector" %>
<asp:Repeater ID="rptLocales" runat="server">
    <HeaderTemplate><ul class="locales"></HeaderTemplate>
    <ItemTemplate><li><a href="?lang=<%# Eval("CultureInfo.Name") %>"><%# Eval("FriendlyName") %></a></li></ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
</asp:Repeater>
