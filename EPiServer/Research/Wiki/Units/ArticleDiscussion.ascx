<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.ArticleDiscussion" %>
<div class="ArticleDiscussion">
    <h1><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/discussion/heading" /> <EPiServer:Property ID="Property1" runat="server" PropertyName="PageName" /></h1>
    <EPiServer:PageList ID="list" runat="server" DataSource="<%# EPiServer.Research.Wiki.WikiManager.Instance.GetDiscussions(CurrentPage.PageLink, -1, 0) %>">
        <ItemTemplate>
            <div class="Post">
                <p class="PostInfo"><%# GetFormattedDate(Container.CurrentPage, "yyyy-MM-dd HH:mm") %> <%# Server.HtmlEncode(GetUser(Container.CurrentPage)) %></p>
                <%# Server.HtmlEncode((string)Container.CurrentPage["MainBody"]) %>
            </div>
        </ItemTemplate>
    </EPiServer:PageList>
    <asp:Panel ID="PostDiscussion" runat="server">
        <asp:TextBox ID="NewComment" runat="server" TextMode="MultiLine" Rows="5" Columns="60" />
        <asp:Button ID="SubmitBtn" runat="server" Text="Post" />
    </asp:Panel>
</div>
