/*
 * Lists wiki articles in one or two categories, read from the per-request HttpContext.Items values
 * Category1 and Category2. These values must be set earlier in the same request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Filters;
using EPiServer.Core;
using EPiServer.Research.Wiki.Core;
using EPiServer.DataAbstraction;


namespace EPiServer.Research.Wiki.Pages
{
    public partial class CategoryList : WikiPageBase
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            string cat1 = (string)HttpContext.Current.Items["Category1"];
            if (!string.IsNullOrEmpty(cat1))
            {

                // The second category is used only together with the first, and only then is the
                // heading key for multiple categories set.
                if (!string.IsNullOrEmpty((string)HttpContext.Current.Items["Category2"]))
                {
                    PagesInCat.DataSource =
                        WikiManager.Instance.FindArticlesInCategory(CurrentPage.PageLink, new string[] { cat1, HttpContext.Current.Items["Category2"].ToString() });
                    CategoryHeading.Text = "/wiki/category/catheadmultiple";
                }
                else
                {
                    PagesInCat.DataSource =
                        WikiManager.Instance.FindArticlesInCategory(CurrentPage.PageLink, new string[] { cat1 });
                }
                PagesInCat.DataBind();
            }
            // The page is bound even when no category was given, leaving PagesInCat without a data
            // source.
            this.DataBind();
        }
    }
}
