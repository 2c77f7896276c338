<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.SectionMenu" %>
<div id="Div1" runat="server" class="ArticleIconMenu">
    <asp:HyperLink runat="server" NavigateUrl="<%# EditLink() %>" Visible="<%# CanEdit() %>" Text="Edit" CssClass="EditLink" />
    <asp:HyperLink runat="server" NavigateUrl="<%# AddLink() %>" Visible="<%# CanEdit() %>" Text="Add section" CssClass="AddLink" />
    <asp:LinkButton runat="server" OnCommand="HandleMove" CommandName="MoveUp" CommandArgument="<%# Convert.ToString(ActivePage) %>" Visible="<%# !IsArticle && CanMoveUp() %>" Text="Move up" CssClass="MoveUp" />
    <asp:LinkButton runat="server" OnCommand="HandleMove" CommandName="MoveDown" CommandArgument="<%# Convert.ToString(ActivePage) %>" Visible="<%# !IsArticle && CanMoveDown() %>" Text="Move down" CssClass="MoveDown" />
    <asp:LinkButton runat="server" OnCommand="HandleDelete" CommandName="Delete" CommandArgument="<%# Convert.ToString(ActivePage) %>" Visible="<%# !IsArticle && CanDelete() %>" Text="Delete" CssClass="Delete" />
    <asp:Label runat="server" Visible="<%# IsBeingEdited() %>" Text="Being edited" CssClass="BeingEdited" />
</div>
