// Stand-in for the host's edit UI (not the real product): ONE plain page for signed-in users. It
// lists a page's children through GetChildren, edits one property of the page through the control
// its CreatePropertyControl() gives and saves the page, and hosts an edit-panel GuiPlugIn control by its Url.
// It also creates a published child of a chosen page type, moves the page to the wastebasket and,
// as the host does, deletes only from the wastebasket, so that the page events are raised from the site.
using System;
using System.Linq;
using System.Reflection;
using System.Web.Compilation;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.PlugIn;
using EPiServer.Web.PropertyControls;

namespace EPiServer.UI
{
    public class Edit : SystemPageBase
    {
        protected Repeater Children;
        protected Repeater Properties;
        protected PlaceHolder Editor;
        protected PlaceHolder PlugIn;
        protected Button SaveProperty;
        protected DropDownList NewPageType;
        protected TextBox NewPageName;
        protected Button DeletePage;
        protected Button MoveToWastebasket;

        private PageData _page;
        private PropertyData _property;
        private IPropertyControl _control;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (!User.Identity.IsAuthenticated)
                Response.Redirect(System.Web.Security.FormsAuthentication.LoginUrl + "?ReturnUrl=" + Server.UrlEncode(Request.RawUrl), true);
            _page = CurrentPage.CreateWritableClone();
            _property = string.IsNullOrEmpty(Request.QueryString["property"]) ? null : _page.Property[Request.QueryString["property"]];
            if (_property != null)
            {
                _control = _property.CreatePropertyControl();
                _control.PropertyData = _property;
                ((Control)_control).ID = "PropertyEditor";
                Editor.Controls.Add(new LiteralControl("<h2>" + Server.HtmlEncode(_property.Name) + "</h2>"));
                Editor.Controls.Add((Control)_control);
                _control.CreateEditControls();
            }
            SaveProperty.Visible = _property != null;
            DeletePage.Visible = DataFactory.Instance.IsWastebasket(CurrentPageLink) || DataFactory.Instance.IsWastebasket(CurrentPage.ParentLink);
            MoveToWastebasket.Visible = !DeletePage.Visible && CurrentPageLink.ID != PageReference.RootPage.ID;

            string plugIn = Request.QueryString["plugin"];
            GuiPlugInAttribute attribute = string.IsNullOrEmpty(plugIn) ? null : BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                .SelectMany(a => a.GetTypes()).SelectMany(t => t.GetCustomAttributes(typeof(GuiPlugInAttribute), false).Cast<GuiPlugInAttribute>())
                .FirstOrDefault(g => g.DisplayName == plugIn && g.Area == PlugInArea.EditPanel);
            if (attribute != null)
                PlugIn.Controls.Add(LoadControl(attribute.Url));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Children.DataSource = DataFactory.Instance.GetChildren(CurrentPageLink);
            Children.DataBind();
            Properties.DataSource = _page.Property.Select(p => p.Name).ToList();
            Properties.DataBind();
            if (!IsPostBack)
            {
                NewPageType.DataSource = EPiServer.DataAbstraction.PageType.List().Select(t => t.Name);
                NewPageType.DataBind();
            }
        }

        protected void CreatePage_Click(object sender, EventArgs e)
        {
            PageData child = DataFactory.Instance.GetDefaultPageData(CurrentPageLink, NewPageType.SelectedValue);
            child.SetValue("PageName", NewPageName.Text);
            Response.Redirect("edit.aspx?id=" + DataFactory.Instance.Save(child, SaveAction.Publish), true);
        }

        protected void MoveToWastebasket_Click(object sender, EventArgs e)
        {
            DataFactory.Instance.Move(CurrentPageLink, PageReference.WasteBasket);
            Response.Redirect("edit.aspx?id=" + PageReference.WasteBasket, true);
        }

        protected void DeletePage_Click(object sender, EventArgs e)
        {
            PageReference parent = CurrentPage.ParentLink;
            DataFactory.Instance.Delete(CurrentPageLink, true);
            Response.Redirect("edit.aspx?id=" + parent, true);
        }

        protected void SaveProperty_Click(object sender, EventArgs e)
        {
            _control.ApplyEditChanges();
            DataFactory.Instance.Save(_page, SaveAction.Publish);
            Response.Redirect("edit.aspx?id=" + CurrentPageLink, true);
        }
    }
}
