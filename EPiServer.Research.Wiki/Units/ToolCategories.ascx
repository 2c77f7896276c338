<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.ToolCategories" %>
<div class="WikiElement ToolCategories">
    <asp:Repeater ID="CatList" runat="server">
        <HeaderTemplate><ul></HeaderTemplate>
        <ItemTemplate><li><a href="<%# GetCategoryLink((int)Container.DataItem) %>"><%# Server.HtmlEncode(GetCategoryName((int)Container.DataItem)) %></a></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </asp:Repeater>
</div>
