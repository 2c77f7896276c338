<%@ Page Language="C#" Inherits="EPiServer.UI.Login" %>
<%-- Stand-in for the host's sign-in page. --%>
<!DOCTYPE html>
<html>
<head><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        <p><asp:Label runat="server" AssociatedControlID="UserName" Text="User name" /> <asp:TextBox ID="UserName" runat="server" /></p>
        <p><asp:Label runat="server" AssociatedControlID="Password" Text="Password" /> <asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
        <p><asp:Button ID="SignIn" runat="server" Text="Sign in" OnClick="SignIn_Click" /> <asp:Label ID="Message" runat="server" /></p>
    </form>
</body>
</html>
