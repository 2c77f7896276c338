/*
 * Administrator page that shows each wiki root known to WikiManager along with the names stored
 * for it. Other users are redirected to the site URL.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Configuration;
using EPiServer.DataAbstraction;

namespace EPiServer.Research.Wiki.Pages
{
    public partial class DebugWiki : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // Passing true ends the response, so nothing below runs for non-administrators.
            if (!HttpContext.Current.User.IsInRole("Administrators")) Response.Redirect(Settings.Instance.SiteUrl.AbsoluteUri, true);
            if (!IsPostBack)
            {
                this.DataBind();
            }
        }

        /// <summary>
        /// Loads one page per key of WikiPageNames through DataFactory.
        /// </summary>
        protected PageData[] RootWikis()
        {
            return (from p in WikiManager.Instance.WikiPageNames.Keys
                    select DataFactory.Instance.GetPage(p)
                    ).ToArray();
        }
        
        protected string[] WikiNames(PageReference root)
        {
            return WikiManager.Instance.WikiPageNames[root].Keys.ToArray();
        }
    }
}
