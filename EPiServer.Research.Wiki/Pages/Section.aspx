<%@ Page Language="C#" Inherits="EPiServer.Research.Wiki.Pages.Section" %>
