<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.Tags" %>
<div class="WikiElement Tags">
    <asp:ListView ID="lvTags" runat="server">
        <LayoutTemplate><div class="TagCloud"><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></div></LayoutTemplate>
        <ItemTemplate><%# RenderTag((EPiServer.Common.Tags.TagCloudItem)Container.DataItem) %></ItemTemplate>
    </asp:ListView>
</div>
