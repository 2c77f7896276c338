<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.ArticleMenu" %>
<div class="ArticleMenu">
    <a id="b" runat="server" href="<%# CurrentPage.LinkURL %>">Article</a>
    <a href="<%# CurrentPage.LinkURL + "&mode=talk" %>"><img id="Img1" runat="server" src="~/EPiServer.Research.Wiki/img/discussion.png" alt="" />Discussion</a>
    <a href="<%# CurrentPage.LinkURL + "&mode=history" %>"><img id="Img2" runat="server" src="~/EPiServer.Research.Wiki/img/history.png" alt="" />History</a>
</div>
