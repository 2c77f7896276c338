<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.ArticleTOC" %>
<EPiServer:PageList ID="Sections" runat="server">
    <HeaderTemplate><div class="ArticleTOC"><ol></HeaderTemplate>
    <ItemTemplate><li><a href="#<%# Container.CurrentPage.URLSegment %>"><%# Server.HtmlEncode(Container.CurrentPage.PageName) %></a></li></ItemTemplate>
    <FooterTemplate></ol></div></FooterTemplate>
</EPiServer:PageList>
