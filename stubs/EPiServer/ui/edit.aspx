<%@ Page Language="C#" Inherits="EPiServer.UI.Edit" %>
<%-- Stand-in for the host's edit UI: a page's children, one property edited through its control, a plug-in,
     a new child, the wastebasket and delete. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Edit</title></head>
<body>
    <form id="form1" runat="server">
        <h1><%= Server.HtmlEncode(CurrentPage.PageName) %></h1>
        <h2>Children</h2>
        <ul class="Children">
            <asp:Repeater ID="Children" runat="server">
                <ItemTemplate><li><a href="edit.aspx?id=<%# ((EPiServer.Core.PageData)Container.DataItem).PageLink %>"><%# Server.HtmlEncode(((EPiServer.Core.PageData)Container.DataItem).PageName) %></a></li></ItemTemplate>
            </asp:Repeater>
        </ul>
        <h2>Properties</h2>
        <ul class="Properties">
            <asp:Repeater ID="Properties" runat="server">
                <ItemTemplate><li><a href="edit.aspx?id=<%# CurrentPageLink %>&amp;property=<%# Server.UrlEncode((string)Container.DataItem) %>"><%# Server.HtmlEncode((string)Container.DataItem) %></a></li></ItemTemplate>
            </asp:Repeater>
        </ul>
        <asp:PlaceHolder ID="Editor" runat="server" />
        <asp:Button ID="SaveProperty" runat="server" Text="Save" OnClick="SaveProperty_Click" />
        <asp:PlaceHolder ID="PlugIn" runat="server" />
        <h2>New child</h2>
        <asp:DropDownList ID="NewPageType" runat="server" />
        <asp:TextBox ID="NewPageName" runat="server" />
        <asp:Button ID="CreatePage" runat="server" Text="Create" OnClick="CreatePage_Click" />
        <h2>This page</h2>
        <asp:Button ID="MoveToWastebasket" runat="server" Text="Move to wastebasket" OnClick="MoveToWastebasket_Click" />
        <asp:Button ID="DeletePage" runat="server" Text="Delete" OnClick="DeletePage_Click" />
    </form>
</body>
</html>
