<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.MostDiscussed" %>
<div class="WikiElement MostDiscussed">
    <h3><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/elements/mostdiscussed" /></h3>
    <EPiServer:PageList ID="ArticleList" runat="server">
        <HeaderTemplate><ul></HeaderTemplate>
        <ItemTemplate><li><a href="<%# Container.CurrentPage.LinkURL %>&amp;mode=talk"><%# Server.HtmlEncode(Container.CurrentPage.PageName) %></a> (<%# GetAmountDiscussions(Container.CurrentPage) %>)</li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </EPiServer:PageList>
</div>
