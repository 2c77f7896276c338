// Stand-in for the host's edit UI (not the real product): ONE plain page for signed-in users. It
// lists a page's children through GetChildren, edits one property of the page through the control
// its CreatePropertyControl() gives and saves the page, and hosts a GuiPlugIn control by its Url.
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

            string plugIn = Request.QueryString["plugin"];
            GuiPlugInAttribute attribute = string.IsNullOrEmpty(plugIn) ? null : BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                .SelectMany(a => a.GetTypes()).SelectMany(t => t.GetCustomAttributes(typeof(GuiPlugInAttribute), false).Cast<GuiPlugInAttribute>())
                .FirstOrDefault(g => g.DisplayName == plugIn);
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
        }

        protected void SaveProperty_Click(object sender, EventArgs e)
        {
            _control.ApplyEditChanges();
            DataFactory.Instance.Save(_page, SaveAction.Publish);
            Response.Redirect("edit.aspx?id=" + CurrentPageLink, true);
        }
    }
}
