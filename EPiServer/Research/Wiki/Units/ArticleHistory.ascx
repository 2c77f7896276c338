<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.ArticleHistory" %>
<table class="ArticleHistory">
    <tr>
        <th><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/history/section" /></th>
        <th><EPiServer:Translate ID="Translate2" runat="server" Text="/wiki/history/status" /></th>
        <th><EPiServer:Translate ID="Translate3" runat="server" Text="/wiki/history/by" /></th>
        <th><EPiServer:Translate ID="Translate4" runat="server" Text="/wiki/history/saved" /></th>
        <th><EPiServer:Translate ID="Translate5" runat="server" Text="/wiki/history/difference" /></th>
        <th><EPiServer:Translate ID="Translate6" runat="server" Text="/wiki/history/restore" /></th>
    </tr>
    <asp:Repeater ID="Sections" runat="server">
        <ItemTemplate>
            <tr class="Version">
                <td><%# Server.HtmlEncode(getItem(Container.DataItem, "Section")) %></td>
                <td><%# getItem(Container.DataItem, "Status") %></td>
                <td><%# Server.HtmlEncode(getItem(Container.DataItem, "By")) %></td>
                <td><%# getItem(Container.DataItem, "Saved") %></td>
                <td><%# Server.HtmlEncode(getItem(Container.DataItem, "Difference")) %></td>
                <td><asp:LinkButton runat="server" OnCommand="SectionUpdate" CommandArgument="<%# Container.ItemIndex %>" Visible="<%# isVisible() %>" Text="Restore this version" />
                    <asp:LinkButton runat="server" OnCommand="ArticleUpdate" CommandArgument="<%# Container.ItemIndex %>" Visible="<%# isVisible() %>" Text="Restore the article as it was" /></td>
            </tr>
        </ItemTemplate>
    </asp:Repeater>
</table>
