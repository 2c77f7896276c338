<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.FullEdit" %>
<%@ Register TagPrefix="wiki" TagName="SectionEdit" Src="~/EPiServer.Research.Wiki/Units/SectionEdit.ascx" %>
<div class="FullEdit"><wiki:SectionEdit runat="server" /></div>
