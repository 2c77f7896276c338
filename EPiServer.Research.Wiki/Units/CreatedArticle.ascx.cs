/*
 * Dynamic content listing recently created articles, up to the "Max links to show" setting, which
 * defaults to 5.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.Web;
using EPiServer.Web.WebControls;
using EPiServer.Security;
using EPiServer.Research.Wiki.Properties;

namespace EPiServer.Research.Wiki.Units
{
	/// <summary>
	/// User control
	/// </summary>
	public partial class CreatedArticle : DynamicContent.WikiElement
	{
		/// <summary>
		/// This setting is added after the access level that the WikiElement constructor adds.
		/// </summary>
		protected override void CreateProperties()
		{
			PropertyNumber p = new PropertyNumber(5);
			p.Name = "Max links to show";

			properties.Add(p);

		}

		public override void SetProperties(PropertyDataCollection pdc)
		{
			ArticleList.DataSource = WikiManager.Instance.RecentlyCreatedArticles(this.CurrentPage.PageLink);
			// The limit is read from the collection GetControl passes in, not from this control's
			// own properties.
			ArticleList.MaxCount = Convert.ToInt32(pdc["Max links to show"].Value);
			ArticleList.DataBind();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		/// <summary>
		/// A change made today shows only the time; older changes show only the date.
		/// </summary>
		protected string GetDate(object o)
		{
			PageData p = o as PageData;
			if (p.Changed.Date == DateTime.Now.Date)
				return p.Changed.ToShortTimeString();
			else
				return p.Changed.ToShortDateString();
		}

		protected override string GetAscxUrl()
		{
			return "~/EPiServer.Research.Wiki/Units/CreatedArticle.ascx";
		}

	}
}
