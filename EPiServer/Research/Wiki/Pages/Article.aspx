<%@ Page Language="C#" MasterPageFile="~/EPiServer.Research.Wiki/MasterPages/WikiMaster.master" Inherits="EPiServer.Research.Wiki.Pages.Article" %>
<%@ Register TagPrefix="wiki" TagName="ArticleMenu" Src="~/EPiServer.Research.Wiki/Units/ArticleMenu.ascx" %>
<%@ Register TagPrefix="wiki" TagName="LeftMenu" Src="~/EPiServer.Research.Wiki/Units/LeftMenu.ascx" %>
<%@ Register TagPrefix="relate" Namespace="EPiServer.Templates.RelatePlus.Templates.WikiX.Core" Assembly="EPiServer.Research.Wiki" %>
<asp:Content ContentPlaceHolderID="LeftColumn" runat="server">
    <wiki:LeftMenu ID="LeftMenu1" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ArticleMenuContent" runat="server">
    <wiki:ArticleMenu ID="ArticleMenu1" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:PlaceHolder ID="MainPlaceHolder" runat="server" />
    <asp:PlaceHolder ID="phTags" runat="server">
        <div class="Tags"><relate:LinkedTags ID="ltArticle" runat="server" /></div>
        <div class="Feeds">
            <asp:Literal ID="litRSS" runat="server" Text='<%# "<a class=\"RSS\" href=\"" + Server.HtmlEncode(RSSLink) + "\">RSS</a>" %>' />
            <asp:Literal ID="litAtom" runat="server" Text='<%# "<a class=\"Atom\" href=\"" + Server.HtmlEncode(ATOMLink) + "\">Atom</a>" %>' />
        </div>
    </asp:PlaceHolder>
</asp:Content>
