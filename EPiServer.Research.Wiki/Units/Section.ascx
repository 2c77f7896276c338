<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.Section" %>
<div class="SectionBody"><EPiServer:Property runat="server" PropertyName="MainBody" /></div>
