<%@ Page Language="C#" Inherits="EPiServer.Templates.RelatePlus.Templates.PageEntity.TagBox.TagBoxAjax" %>
