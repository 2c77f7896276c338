<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.ArticleContents" %>
<%@ Register TagPrefix="wiki" TagName="SectionMenu" Src="~/EPiServer.Research.Wiki/Units/SectionMenu.ascx" %>
<%@ Register TagPrefix="wiki" TagName="ArticleTOC" Src="~/EPiServer.Research.Wiki/Units/ArticleTOC.ascx" %>
<%@ Register TagPrefix="wiki" TagName="Section" Src="~/EPiServer.Research.Wiki/Units/Section.ascx" %>
<div class="Article">
    <wiki:SectionMenu ID="SectionMenu1" runat="server" IsArticle="true" />
    <h1><%# Server.HtmlEncode(CurrentPage.PageName) %></h1>
    <asp:PlaceHolder runat="server" Visible='<%# CurrentPage["ShowTOC"] != null %>'><wiki:ArticleTOC runat="server" /></asp:PlaceHolder>
    <div class="ArticleBody"><EPiServer:Property ID="Property2" runat="server" PropertyName="MainBody" /></div>
    <EPiServer:PageList ID="PageList1" runat="server" DataSource='<%# EPiServer.Research.Wiki.WikiManager.Instance.GetSections(CurrentPage.PageLink) %>'>
        <ItemTemplate>
            <div class='Section <%# Container.CurrentPage["Style"] %>'>
                <a name="<%# Container.CurrentPage.URLSegment %>"></a><a name="<%# Server.HtmlEncode(Container.CurrentPage.PageName) %>"></a>
                <wiki:SectionMenu runat="server" ActivePage='<%# Container.CurrentPage.PageLink %>' />
                <h2><%# Server.HtmlEncode(Container.CurrentPage.PageName) %></h2>
                <wiki:Section runat="server" />
            </div>
        </ItemTemplate>
    </EPiServer:PageList>
</div>
