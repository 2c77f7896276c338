<%@ Page Language="C#" Inherits="EPiServer.Research.Wiki.Pages.DebugWiki" %>
<!DOCTYPE html>
<html>
<head><title>Debug wiki</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Repeater runat="server" DataSource="<%# RootWikis() %>">
            <ItemTemplate>
                <h2><%# Server.HtmlEncode(((EPiServer.Core.PageData)Container.DataItem).PageName) %> (<%# ((EPiServer.Core.PageData)Container.DataItem).PageLink %>)</h2>
                <ul>
                    <asp:Repeater runat="server" DataSource="<%# WikiNames(((EPiServer.Core.PageData)Container.DataItem).PageLink) %>">
                        <ItemTemplate><li><%# Server.HtmlEncode((string)Container.DataItem) %></li></ItemTemplate>
                    </asp:Repeater>
                </ul>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
