<%@ Page Language="C#" Inherits="EPiServer.Research.TinyMCEAdapter.WrapServerObjectBrowser" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Insert a link</title></head>
<body>
    <form id="form1" runat="server">
        <EPiServerUI:TabStrip ID="actionTab" runat="server">
            <EPiServerUI:Tab ID="TabSelectPage" runat="server" Text="Page" />
            <EPiServerUI:Tab ID="TabSelectFile" runat="server" Text="File" />
        </EPiServerUI:TabStrip>
        <asp:Panel ID="tabView" runat="server">
            <asp:Panel ID="SelectPage" runat="server">Page address: <asp:TextBox ID="PageUrlValue" runat="server" /></asp:Panel>
            <asp:Panel ID="SelectFile" runat="server">Choose a file of the page.</asp:Panel>
        </asp:Panel>
    </form>
</body>
</html>
