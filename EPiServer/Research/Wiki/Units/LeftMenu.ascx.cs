/*
 * Renders the LeftMenuXhtml property control and stores a MenuProperty string set by the
 * containing markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Filters;
using EPiServer.Web.WebControls;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Units
{
    public class LeftMenu : UserControlBase
    {
        protected EPiServer.Web.WebControls.Property LeftMenuXhtml;

        string _MenuProperty;
        public string MenuProperty
        {
            get { return _MenuProperty; }
            set { _MenuProperty = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding happens only on the first load, not on postbacks.
            if (!IsPostBack)
                LeftMenuXhtml.DataBind();
        }
    }
}
