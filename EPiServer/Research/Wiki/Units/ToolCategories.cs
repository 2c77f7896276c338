/*
 * Dynamic-content control that lists the wiki root's "WikiCategories" categories. Each category is
 * shown with its name and a link to its category listing page.
 */
using System;
using System.Web.UI.WebControls;
using EPiServer.Security;
using EPiServer.DataAbstraction;
using EPiServer.Research.Wiki.Core;
using EPiServer.Research.Wiki.DynamicContent;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// Categories are used within input form. For example when editing an article page.
    /// </summary>
    public class ToolCategories : WikiElement
    {
        protected Repeater CatList;
        
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            PageData wikiRoot = WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink);
            
                // The repeater items are the category ids from the root's list, and
                // GetCategoryName and GetCategoryLink receive those ids.
                CatList.DataSource = (CategoryList)wikiRoot["WikiCategories"];
                CatList.DataBind();
            
        }

        protected string GetCategoryName(int id)
        {
            return Category.Find(id).Name;
        }

        protected string GetCategoryLink(int id)
        {
            // The category name is used as the listing key. Trailing slashes are removed, so
            // ".../cat/" becomes ".../cat".
            string link = WikiManager.Instance.CreateCategoryListingUrl(CurrentPage.PageLink, Category.Find(id).Name, string.Empty);
            return link.TrimEnd(new char[] { '/' });
        }

        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/ToolCategories.ascx";
        }
    }
}
