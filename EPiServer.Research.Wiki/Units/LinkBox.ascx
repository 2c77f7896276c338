<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.LinkBox" %>
<div class="WikiElement LinkBox"><asp:PlaceHolder ID="contents" runat="server" /></div>
