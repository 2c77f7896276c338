/*
 * Builds an administrators-only diagnostic page listing the wiki roots known to WikiManager and
 * the article names registered under each. The markup reaches these through RootWikis and
 * WikiNames during data binding. Users outside the role are redirected to the site URL.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer.Configuration;
using EPiServer.Core;
using EPiServer.Research.Wiki.Core;

namespace EPiServer.Research.Wiki.Pages
{
    public partial class DebugWiki : Page
    {
        protected HtmlForm form1;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Redirect with true ends the request, so non-administrators never reach the data
            // binding.
            if (!HttpContext.Current.User.IsInRole("Administrators"))
                Response.Redirect(Settings.Instance.SiteUrl.AbsoluteUri, true);
            if (!IsPostBack)
            {
                // Binding happens only on the first load, not on postbacks.
                DataBind();
            }
        }

        protected PageData[] RootWikis()
        {
            // Each root reference in WikiPageNames is loaded as a full page.
            return WikiManager.Instance.WikiPageNames.Keys.Select(p => DataFactory.Instance.GetPage(p)).ToArray();
        }

        protected string[] WikiNames(PageReference root)
        {
            return WikiManager.Instance.WikiPageNames[root].Keys.ToArray();
        }
    }
}
