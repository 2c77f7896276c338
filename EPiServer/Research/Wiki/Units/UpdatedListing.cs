/*
 * Dynamic-content list of recently updated wiki pages under the current page. Each entry has a
 * title that names its containing article, and a date that shows only the time for pages changed
 * today. The only setting is "Max links to show", which defaults to 5.
 */
using System;
using EPiServer.Core;
using EPiServer.Research.Wiki.Core;
using EPiServer.Research.Wiki.DynamicContent;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// Shows articles that are been updated recent.
    /// Properties: Max links to show. Default 5. How many articles will be showned in the list.
    /// </summary>
    public class UpdatedListing : WikiElement
    {
        protected EPiServer.Web.WebControls.Translate Translate1;
        protected EPiServer.Web.WebControls.PageList ArticleList;

        protected override void CreateProperties()
        {
            PropertyNumber p1 = new PropertyNumber(5);
            p1.Name = "Max links to show";
            properties.Add(p1);
            
        }
        
        public override void SetProperties(PropertyDataCollection pdc)
        {
            // All recently updated articles are fetched, and the list control's MaxCount caps how
            // many are displayed.
            ArticleList.DataSource = (WikiManager.Instance.RecentlyUpdatedArticles(CurrentPage.PageLink));
            ArticleList.MaxCount = Convert.ToInt32(Properties["Max links to show"].Value);
            ArticleList.DataBind();              
        }

        /// <summary>
        /// Articles show their own name. Other pages show "Article &gt; Page", using the article
        /// that contains them.
        /// </summary>
        protected string GetTitle(object o)
        {
            PageData p = o as PageData;
            if (p.PageTypeName == "[Wiki] Article") return p.PageName;
            else return WikiManager.Instance.GetWikiArticle(p).PageName + " > " + p.PageName;
        }

        protected string GetDate(object o)
        {
            PageData p = o as PageData;
            // Uses the server's local date. A page changed today shows only the time, and older
            // pages show only the date.
            if (p.Changed.Date == DateTime.Now.Date) return p.Changed.ToShortTimeString();
            else return p.Changed.ToShortDateString();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/UpdatedArticle.ascx";
        }
    }
}
