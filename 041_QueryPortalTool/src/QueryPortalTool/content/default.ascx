<%@ Control Language="C#" %>
<div class="landing">
    <p><asp:Literal runat="server" Text="<%$ Resources:AppStrings, LblWelcomeText %>" /></p>
    <p><a href="<%= ResolveUrl("~/Dashboard/Index/") %>">Dashboard</a></p>
</div>
