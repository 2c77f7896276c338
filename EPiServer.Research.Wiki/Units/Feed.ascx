<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.Feed" %>
<div class="WikiElement Feed">
    <h3><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/elements/feed" /></h3>
    <asp:Literal ID="litRSS" runat="server" Text='<%# "<a class=\"RSS\" href=\"" + Server.HtmlEncode(RSSLink) + "\">RSS</a>" %>' />
    <asp:Literal ID="litAtom" runat="server" Text='<%# "<a class=\"Atom\" href=\"" + Server.HtmlEncode(ATOMLink) + "\">Atom</a>" %>' />
</div>
