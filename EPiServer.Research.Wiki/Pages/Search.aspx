<%@ Page Language="C#" MasterPageFile="~/EPiServer.Research.Wiki/MasterPages/WikiMaster.master" Inherits="EPiServer.Research.Wiki.Pages.Search" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><EPiServer:Translate ID="caption" runat="server" Text="/wiki/search/caption" /></h1>
    <EPiServer:SearchDataSource ID="SearchDataSource" runat="server" />
    <EPiServer:PageList ID="SearchRes" runat="server" Visible="false">
        <HeaderTemplate><p><EPiServer:Translate ID="FoundRes" runat="server" Text="/wiki/search/found" /></p><ul class="SearchResults"></HeaderTemplate>
        <ItemTemplate><li><a href="<%# Container.CurrentPage.LinkURL %>"><%# Server.HtmlEncode(GetTitle(Container.CurrentPage)) %></a></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </EPiServer:PageList>
    <div id="NoSearchResult" runat="server" visible="false"><EPiServer:Translate runat="server" Text="/wiki/search/noresult" /></div>
</asp:Content>
