<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.CustomLinks" %>
<div class="WikiElement CustomLinks">
    <h3><asp:Label ID="headline" runat="server" /></h3>
    <asp:Repeater ID="linklist" runat="server">
        <HeaderTemplate><ul></HeaderTemplate>
        <ItemTemplate><li><%# Container.DataItem %></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </asp:Repeater>
</div>
