<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.TopMenu" %>
<div id="TopMenu"><asp:HyperLink ID="img" runat="server" Text="Wiki" /></div>
