/*
 * Code-behind for the article menu user control; on every load it data-binds the control so the
 * binding expressions in its markup are evaluated.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;

using EPiServer;
using EPiServer.Core;
using EPiServer.Personalization;
using EPiServer.Editor;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Filters;
using EPiServer.Security;
using EPiServer.Web;
using EPiServer.Web.PropertyControls;
using EPiServer.Web.Routing;
using EPiServer.Web.WebControls;


namespace EPiServer.Research.Wiki.Units
{
    public partial class ArticleMenu : EPiServer.UserControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        { 
            // Binding runs on postbacks too, so expressions are re-evaluated on each request.
            this.DataBind();
        }
    }
}
