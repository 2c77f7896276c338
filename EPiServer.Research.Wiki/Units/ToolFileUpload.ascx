<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.ToolFileUpload" %>
<div class="WikiElement ToolFileUpload">
    <asp:Repeater ID="FileList" runat="server">
        <HeaderTemplate><ul class="Files"></HeaderTemplate>
        <ItemTemplate><li><a href="<%# Container.DataItem %>"><%# Server.HtmlEncode(System.IO.Path.GetFileName((string)Container.DataItem)) %></a>
            <asp:LinkButton runat="server" OnCommand="DeleteCommand" CommandName="DELETEFILE" CommandArgument="<%# Container.DataItem %>" Text="Delete" /></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </asp:Repeater>
    <asp:FileUpload ID="NewFile" runat="server" />
    <asp:Button ID="UploadBtn" runat="server" Text="Upload" />
</div>
