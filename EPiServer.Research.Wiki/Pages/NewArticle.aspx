<%@ Page Language="C#" MasterPageFile="~/EPiServer.Research.Wiki/MasterPages/WikiMaster.master" Inherits="EPiServer.Research.Wiki.Pages.NewArticle" %>
<%@ Register TagPrefix="wiki" TagName="SectionEdit" Src="~/EPiServer.Research.Wiki/Units/SectionEdit.ascx" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><EPiServer:Translate runat="server" Text="/wiki/general/newarticle" /></h1>
    <wiki:SectionEdit runat="server" IsArticle="true" />
</asp:Content>
