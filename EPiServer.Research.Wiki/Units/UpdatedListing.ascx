<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.UpdatedListing" %>
<div class="WikiElement UpdatedListing">
    <h3><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/elements/updated" /></h3>
    <EPiServer:PageList ID="ArticleList" runat="server">
        <HeaderTemplate><ul></HeaderTemplate>
        <ItemTemplate><li><a href="<%# Container.CurrentPage.LinkURL %>"><%# Server.HtmlEncode(GetTitle(Container.CurrentPage)) %></a> <span class="Date"><%# GetDate(Container.CurrentPage) %></span></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </EPiServer:PageList>
</div>
