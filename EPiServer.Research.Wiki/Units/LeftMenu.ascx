<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.LeftMenu" %>
<%@ Register TagPrefix="wiki" TagName="SearchBox" Src="~/EPiServer.Research.Wiki/Units/SearchBox.ascx" %>
<div class="LeftMenu">
    <wiki:SearchBox ID="SearchBox1" runat="server" />
    <EPiServer:Property ID="LeftMenuXhtml" runat="server" PropertyName="<%# MenuProperty %>" PageLink="<%# EPiServer.Research.Wiki.WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink).PageLink %>" />
</div>
