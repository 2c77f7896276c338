<%@ Control Language="C#" Inherits="EPiServer.Research.Wiki.Units.SectionEdit" %>
<asp:Panel ID="Panel1" runat="server" CssClass="SectionEdit">
    <p><EPiServer:Translate ID="Translate1" runat="server" Text="/wiki/edit/name" />
        <asp:TextBox ID="EditName" runat="server" />
        <asp:RequiredFieldValidator ID="NameValidator" runat="server" ControlToValidate="EditName" Display="Dynamic" Text="<%# Translate(&quot;/wiki/edit/namerequired&quot;) %>" /></p>
    <div id="Div1" runat="server" visible="<%# !IsArticle %>"><EPiServer:Translate ID="Translate2" runat="server" Text="/wiki/edit/type" />
        <asp:DropDownList ID="TypeList" runat="server">
            <asp:ListItem Value="Section" Text="Section" />
            <asp:ListItem Value="Note" Text="Note" />
            <asp:ListItem Value="Quote" Text="Quote" />
        </asp:DropDownList></div>
    <div id="Div2" runat="server" visible="<%# IsArticle %>"><asp:CheckBox ID="EditShowTOC" runat="server" /> <EPiServer:Translate ID="Translate3" runat="server" Text="/wiki/edit/showtoc" /></div>
    <div id="Div3" runat="server" visible="<%# IsArticle && HasCategories() %>"><EPiServer:Translate ID="Translate4" runat="server" Text="/wiki/edit/categories" />
        <asp:ListBox ID="EditCategories" runat="server" SelectionMode="Multiple" /></div>
    <p><EPiServer:Translate ID="Translate6" runat="server" Text="/wiki/edit/body" /><br />
        <asp:TextBox ID="BodyText" runat="server" TextMode="MultiLine" Rows="15" Columns="80" /></p>
    <p><EPiServer:Translate ID="Translate5" runat="server" Text="/wiki/edit/comment" />
        <asp:TextBox ID="EditComment" runat="server" /></p>
    <asp:Button ID="SaveBtn" runat="server" OnClick="SaveBtn_Click" Text="<%# Translate(&quot;/wiki/edit/save&quot;) %>" />
    <asp:Button ID="CancelBtn" runat="server" OnClick="CancelBtn_Click" CausesValidation="false" Text="<%# Translate(&quot;/wiki/edit/cancel&quot;) %>" />
</asp:Panel>
