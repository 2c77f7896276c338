<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.EditedNow" %>
<div class="WikiElement EditedNow">
    <h3><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/elements/editednow" /></h3>
    <EPiServer:PageList ID="ArticleList" runat="server">
        <HeaderTemplate><ul></HeaderTemplate>
        <ItemTemplate><li><a href="<%# Container.CurrentPage.LinkURL %>"><%# Server.HtmlEncode(GetTitle(Container.CurrentPage)) %></a> (<%# Server.HtmlEncode(EditorName(Container.CurrentPage)) %>)</li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </EPiServer:PageList>
</div>
