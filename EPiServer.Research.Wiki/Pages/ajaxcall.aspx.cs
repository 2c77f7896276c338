/*
 * Handles an asynchronous save: it reads the page reference, title, text, comment,
 * table-of-contents flag and category ids from the request and passes them to the wiki manager to
 * update the article.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using EPiServer.Research.Wiki.DynamicContent;

namespace EPiServer.Research.Wiki.Pages
{
    public partial class ajaxcall : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string pr = Request["Pr"];
            string fTitle = Request["Name"];
            string comment = Request["Comment"];
            string toc = Request["TOC"];
            // For example, "3;;7;" splits into four entries; the empty ones are dropped below,
            // leaving ids 3 and 7.
            string[] categories = Request["Categories"].Split(';');
            string text = Request["Text"];
            WikiManager.Instance.UpdateArticle(EPiServer.Core.PageReference.Parse(pr), fTitle, text, comment, string.Equals(toc, "true", StringComparison.OrdinalIgnoreCase), Array.ConvertAll(Array.FindAll(categories, c => c.Length > 0), int.Parse));
        }
    }
}
