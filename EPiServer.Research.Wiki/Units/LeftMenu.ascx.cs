/*
 * A menu control that holds a search box and a page-property control. It data-binds that property
 * control only on the first request, not on postbacks. MenuProperty is a plain get/set string
 * stored in menuProperty.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Units
{
    public class LeftMenu : UserControlBase
    {
        protected global::EPiServer.Research.Wiki.Units.SearchBox SearchBox1;
        protected global::EPiServer.Web.WebControls.Property LeftMenuXhtml;

        string menuProperty;

        #region Properties

        public string MenuProperty
        {
            get
            {
                return menuProperty;
            }
            set
            {
                menuProperty = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
                LeftMenuXhtml.DataBind();
        }
        #endregion
    }
}
