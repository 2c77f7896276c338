/*
 * Points the logo link at the wiki root found from the current page, setting it on every load
 * before the base load runs.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer;

namespace EPiServer.Research.Wiki.Units
{
    public class TopMenu : UserControlBase
    {
        protected global::System.Web.UI.WebControls.HyperLink img;

        protected override void OnLoad(EventArgs e)
        {
            img.NavigateUrl = WikiManager.Instance.GetWikiRoot(CurrentPage).LinkURL;

            base.OnLoad(e);
        }
    }
}
