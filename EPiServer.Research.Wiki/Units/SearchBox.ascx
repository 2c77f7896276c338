<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.SearchBox" %>
<asp:Panel ID="panel" runat="server" CssClass="SearchBox" DefaultButton="searchbutton">
    <img id="Img1" runat="server" src="~/EPiServer.Research.Wiki/img/search_left.png" alt="" />
    <input id="txtSearch" runat="server" type="text" />
    <script type="text/javascript">jQuery(function ($) { $('#<%= txtSearch.ClientID %>').autocomplete('<%= GetAutocompleteLink() %>'); });</script>
    <img id="Img2" runat="server" src="~/EPiServer.Research.Wiki/img/search_right.png" alt="" />
    <asp:LinkButton ID="searchbutton" runat="server" OnClick="SearchClick" Text="Search" />
</asp:Panel>
