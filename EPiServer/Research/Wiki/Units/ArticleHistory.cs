/*
 * Lists every saved version of the article that contains the current page and binds them to a
 * repeater. Each row can restore either a single section or the entire article to that version.
 * OnLoad fills pvc before postback command events run, and the command handlers index into that
 * same list. The row text comes from getItem. isVisible lets markup hide the control based on the
 * wiki root's VersionManagement access level.
 */
using System;
using System.Web.UI.WebControls;
using EPiServer.DataAbstraction;
using EPiServer.Research.Wiki.Properties;
using EPiServer.Research.Wiki.Core;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// Shows a page's history when editing history and allows for restoring of previous version of the whole article 
    /// or of a single section
    /// </summary>
    public class ArticleHistory : UserControlBase
    {
        /// <summary>
        /// Rebuilt on every load. Repeater item indices sent as command arguments must match this
        /// list's order.
        /// </summary>
        private DataAbstraction.PageVersionCollection pvc;
        private string page;

        protected EPiServer.Web.WebControls.Translate Translate1;
        protected EPiServer.Web.WebControls.Translate Translate2;
        protected EPiServer.Web.WebControls.Translate Translate3;
        protected EPiServer.Web.WebControls.Translate Translate4;
        protected EPiServer.Web.WebControls.Translate Translate5;
        protected EPiServer.Web.WebControls.Translate Translate6;
        protected Repeater Sections;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Versions belong to the article found for CurrentPage, which is not necessarily
            // CurrentPage itself.
            pvc = WikiManager.Instance.ListAllArticleVersions(WikiManager.Instance.GetWikiArticle(CurrentPage).PageLink);
            

            Sections.DataSource = pvc;
            // Binding the whole control also evaluates the data-binding expressions that call
            // getItem.
            this.DataBind();
        }

        /// <summary>
        /// Returns true when the wiki root has no VersionManagement property, or when that property
        /// is not a PropertyAccessLevel. It returns false only when such a property denies the
        /// current page.
        /// </summary>
        public bool isVisible()
        {
            PageData p = WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink);
            EPiServer.Research.Wiki.Properties.PropertyAccessLevel conditions = p.Property["VersionManagement"] as EPiServer.Research.Wiki.Properties.PropertyAccessLevel;
            if (null != conditions)
            {
                if (!conditions.CheckAllowed(CurrentPage))
                {
                    return false;
                }
            }
            return true;
        }

        public string PageID
        {
            set
            {
                page = value;
            }
        }

        /// <summary>
        /// "Status", "By", "Saved" and "Section" are read from the version record. Any other part
        /// loads that page version. "Difference" yields its EditComment, and a missing comment or
        /// an unknown part yields "".
        /// </summary>
        public string getItem(object dataitem, string part)
        {

            DataAbstraction.PageVersion item = dataitem as DataAbstraction.PageVersion;
            if (part == "Status")
            {
                return item.Status.ToString();
            }
            else if (part == "By")
            {
                return item.SavedBy;
            }
            else if (part == "Saved")
            {
                // Short date, a space, then short time. Both follow the current culture's formats.
                return item.Saved.ToShortDateString() + " " + item.Saved.ToShortTimeString();
            }
            else if (part == "Section")
            {
                return item.Name;
            }
            else
            {
                PageData p = DataFactory.Instance.GetPage(item.ID);
                if (part == "Difference")
                {
                    if (null != p.Property["EditComment"])
                    {
                        return p.Property["EditComment"].ToString();
                    }
                }

                return "";
            }
        }

        public void SectionUpdate(object sender, CommandEventArgs e)
        {
            // The argument is a row index into pvc, so "2" selects the third version.
            int selection = Convert.ToInt32(e.CommandArgument.ToString());
            PageVersion pv = pvc[selection];

            try
            {
                WikiManager.Instance.RestoreToVersion(pv.ID, pv.Saved);
            }
            catch (Exception)
            {
                throw;
            }
            // Redirecting reloads the page so the restored content is shown.
            Response.Redirect(CurrentPage.LinkURL);
        }

        public void ArticleUpdate(object sender, CommandEventArgs e)
        {
            int selection = Convert.ToInt32(e.CommandArgument.ToString());
            PageVersion pv = pvc[selection];
            try
            {
                WikiManager.Instance.RestoreEntireArticle(pv.ID, pv.Saved);
            }
            catch (Exception)
            {
                throw;
            }
            

            Response.Redirect(CurrentPage.LinkURL);
        }



    }
}
