/*
 * Code-behind of the wiki search page. It takes the query from the request items or from the
 * quicksearchquery parameter and runs it through SearchDataSource with Filter attached to drop
 * discussion pages. It then binds the result list, or shows the no-result message when nothing is
 * found.
 */
using System;
using EPiServer.Core;
using EPiServer.Web.WebControls;
using EPiServer.Web.Hosting;
using EPiServer.Personalization;
using EPiServer.SpecializedProperties;
using EPiServer.Research.Wiki.Core;
using EPiServer.Filters;

namespace EPiServer.Research.Wiki.Pages
{
	public class Search : WikiPageBase
	{
		protected Translate caption;
		protected PageList SearchRes;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoSearchResult;
		protected Translate FoundRes;
		protected SearchDataSource SearchDataSource;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			PageBase page = (PageBase)Page;
			// A query placed in HttpContext.Items takes precedence over the query string.
			string strQ = System.Web.HttpContext.Current.Items["Query"] as string ?? Page.Request.QueryString["quicksearchquery"];

			if (!string.IsNullOrEmpty(strQ))
			{
				strQ = strQ.Replace('+', ' ');
				SearchDataSource.SearchQuery = strQ;
				SearchDataSource.Filter += this.Filter;
				SearchRes.Visible = true;

				PageDataCollection pres = (PageDataCollection)SearchDataSource.Select(System.Web.UI.DataSourceSelectArguments.Empty);

				SearchRes.DataSource = pres;

				if (pres.Count == 0)
				{
					NoSearchResult.Visible = true;
				}
				else
				{
					SearchDataSource.DataBind();
					SearchRes.DataBind();
				}
			}
			if (!IsPostBack)
				caption.DataBind();
		}

		/// <summary>
		/// Article hits show their own name; any other hit shows the owning article's name, then "
		/// &gt; ", then its own name.
		/// </summary>
		protected string GetTitle(object o)
		{
			PageData p = o as PageData;
			if (p.PageTypeName == "[Wiki] Article")
				return p.PageName;
			else
				return WikiManager.Instance.GetWikiArticle(p).PageName + " > " + p.PageName;
		}

		public void Filter(object sender, FilterEventArgs e)
		{
			PageDataCollection pdc = e.Pages;
			PageData p;
			for (int i = 0; i < pdc.Count; i++)
			{
				p = pdc[i];
				if (p.PageTypeName == "[Wiki] Discussion")
				{
					// The index steps back after a removal, so the page that moved into slot i is
					// still checked.
					pdc.RemoveAt(i);
					i--;
				}
			}
		}
	}
}
