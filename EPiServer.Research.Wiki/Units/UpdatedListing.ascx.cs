/*
 * Dynamic content listing recently updated wiki pages, up to the "Max links to show" setting
 * (default 5), each with a title and a change date or time.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.Research.Wiki;
using EPiServer.Web;
using EPiServer.Web.WebControls;
using EPiServer.Security;
using EPiServer.Research.Wiki.Properties;

namespace EPiServer.Research.Wiki.Units
{
	public partial class UpdatedListing : DynamicContent.WikiElement
	{
		protected override void CreateProperties()
		{
			PropertyNumber p = new PropertyNumber(5);
			p.Name = "Max links to show";

			properties.Add(p);

		}

		public override void SetProperties(PropertyDataCollection pdc)
		{
			ArticleList.DataSource = WikiManager.Instance.RecentlyUpdatedArticles(this.CurrentPage.PageLink);
			// The limit is read from the collection GetControl passes in.
			ArticleList.MaxCount = Convert.ToInt32(pdc.Get("Max links to show").Value);
			ArticleList.DataBind();
		}

		protected string GetTitle(object o)
		{
			PageData p = o as PageData;
			// Pages of type [Wiki] Article show their own name. Any other page, such as a section,
			// gets its article's name as a prefix, for example "Article > Section".
			if (p.PageTypeName == "[Wiki] Article") 
				return p.PageName;
			else
				return WikiManager.Instance.GetWikiArticle(p).PageName + " > " + p.PageName;
		
		}


		protected string GetDate(object o)
		{
			PageData p = o as PageData;
			// A change made today shows only the time; earlier changes show only the date.
			if (p.Changed.Date == DateTime.Now.Date)
				return p.Changed.ToShortTimeString();
			else
				return p.Changed.ToShortDateString();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

        protected override string GetAscxUrl()
        {
            return "~/EPiServer.Research.Wiki/Units/UpdatedListing.ascx";
        }

	}
}
