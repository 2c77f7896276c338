/*
 * Lists the categories from the wiki root's WikiCategories property, each linking to its category
 * listing. It adds no settings beyond the inherited access level.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;
using System.Web.Caching;
using EPiServer.Filters;
using EPiServer.Configuration;
using EPiServer.DataAbstraction;

namespace EPiServer.Research.Wiki.Units
{
	public partial class ToolCategories : DynamicContent.WikiElement
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			PageData current = WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink);

			CatList.DataSource = (CategoryList)current["WikiCategories"];
			CatList.DataBind();
		}

		protected string GetCategoryName(int id)
		{
			return Category.Find(id).Name;
		}

		protected string GetCategoryLink(int id)
		{
			string url = WikiManager.Instance.CreateCategoryListingUrl(this.CurrentPage.PageLink, Category.Find(id).Name, string.Empty);
			// TrimEnd removes every trailing '/', so a listing URL that ends in slashes loses
			// them.
			return url.TrimEnd('/');
		}

		protected override string GetAscxUrl()
		{
			return "~/EPiServer.Research.Wiki/Units/ToolCategories.ascx";
		}

	}
}
