<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.Toolbox" %>
<div class="WikiElement Toolbox">
    <h3><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/elements/toolbox" /></h3>
    <a class="RandomArticle" href="<%# RandomArticle() %>"><%# Translate("/wiki/elements/randomarticle") %></a>
    <asp:PlaceHolder ID="newArticle" runat="server"><a class="NewArticle" href="<%# EPiServer.Research.Wiki.WikiManager.Instance.CreateNewArticleUrl(CurrentPage.PageLink, Translate("/wiki/general/newarticle")) %>"><%# Translate("/wiki/general/newarticle") %></a></asp:PlaceHolder>
</div>
