<%@ Control Language="C#" Inherits="EPiServer.Templates.RelatePlus.Templates.PageEntity.TagBox.TagBoxPlugin" %>
<%@ Register TagPrefix="tag" TagName="TagBox" Src="~/Templates/PageEntity/TagBox/TagBox.ascx" %>
<tag:TagBox ID="TagBoxCtrl" runat="server" />
