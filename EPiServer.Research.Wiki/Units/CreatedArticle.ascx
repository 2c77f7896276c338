<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.CreatedArticle" %>
<div class="WikiElement CreatedArticle">
    <h3><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/elements/created" /></h3>
    <EPiServer:PageList ID="ArticleList" runat="server">
        <HeaderTemplate><ul></HeaderTemplate>
        <ItemTemplate><li><a href="<%# Container.CurrentPage.LinkURL %>"><%# Server.HtmlEncode(Container.CurrentPage.PageName) %></a> <span class="Date"><%# GetDate(Container.CurrentPage) %></span></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </EPiServer:PageList>
</div>
