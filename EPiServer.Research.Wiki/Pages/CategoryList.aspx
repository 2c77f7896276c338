<%@ Page Language="C#" MasterPageFile="~/EPiServer.Research.Wiki/MasterPages/WikiMaster.master" Inherits="EPiServer.Research.Wiki.Pages.CategoryList" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><EPiServer:Translate ID="CategoryHeading" runat="server" Text="/wiki/category/catheadsingle" />:
        <asp:Literal ID="Literal2" runat="server" Text='<%# Server.HtmlEncode(string.Join(", ", new[] { (string)Context.Items["Category1"], (string)Context.Items["Category2"] }).TrimEnd(&#39;,&#39;, &#39; &#39;)) %>' /></h1>
    <EPiServer:PageList ID="PagesInCat" runat="server">
        <HeaderTemplate><ul class="CategoryList"></HeaderTemplate>
        <ItemTemplate><li><a href="<%# Container.CurrentPage.LinkURL %>"><%# Server.HtmlEncode(Container.CurrentPage.PageName) %></a></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </EPiServer:PageList>
    <div id="NoSearchResult" runat="server" visible='<%# PagesInCat.DataSource == null || ((System.Collections.ICollection)PagesInCat.DataSource).Count == 0 %>'><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/category/noresult" /></div>
</asp:Content>
