<%@ Application Language="C#" Inherits="EPiServer.Global" %>
