using System;
using System.Web.UI.WebControls;
using EPiServer.Research.Wiki.Core;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// Top menu control is used within input form. For example when creating new articles or moving received links.
    /// </summary>
    public class TopMenu : UserControlBase
    {
        protected HyperLink img;

        protected override void OnLoad(EventArgs e)
        {
            // Runs before base.OnLoad, so the link is already set when Load handlers run.
            img.NavigateUrl = WikiManager.Instance.GetWikiRoot(CurrentPage).LinkURL;
            base.OnLoad(e);
        }
    }
}
