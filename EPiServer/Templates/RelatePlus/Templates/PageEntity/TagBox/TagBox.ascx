<%@ Control Language="C#" Inherits="EPiServer.Templates.RelatePlus.Templates.PageEntity.TagBox.TagBox" %>
<script type="text/javascript">
    function tagBoxRemove(hiddenId, entry, item) {
        var hidden = document.getElementById(hiddenId);
        hidden.value = hidden.value.split(',').filter(function (e) { return e != entry; }).join(',');
        item.parentNode.removeChild(item);
        return false;
    }
</script>
<div class="TagBox">
    <ul class="Tags">
        <asp:Repeater runat="server" DataSource="<%# Tags %>">
            <ItemTemplate><li><%# Server.HtmlEncode(((EPiServer.Common.Tags.Tag)Container.DataItem).Name) %>
                <a href="#" onclick="<%# Server.HtmlEncode("return tagBoxRemove('" + InputHidden.ClientID + "', '" + HttpUtility.JavaScriptStringEncode(((EPiServer.Common.Tags.Tag)Container.DataItem).ID + "|" + ((EPiServer.Common.Tags.Tag)Container.DataItem).Name) + "', this.parentNode);") %>">remove</a></li></ItemTemplate>
        </asp:Repeater>
    </ul>
    <input id="InputHidden" runat="server" type="hidden" />
    <input id="AutocompleteInputText" runat="server" type="text" />
    <asp:LinkButton ID="AutocompleteInputButton" runat="server" OnClick="AutocompleteInputButton_Click" Text="Save tags" />
</div>
