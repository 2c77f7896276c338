/*
 * Wiki element holding tools for the current wiki: it hides the new-article link from users
 * without Create access on the wiki root and supplies the URL of a random article.
 */
using System;
using EPiServer.Core;
using System.Web.UI.WebControls;
using EPiServer.Security;
using EPiServer.Web.WebControls;
using EPiServer.Research.Wiki.DynamicContent;

namespace EPiServer.Research.Wiki.Units
{
	public class Toolbox : WikiElement
	{
		protected PlaceHolder newArticle;
		protected Translate Translate1;
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(!WikiManager.Instance.GetWikiRoot(this.CurrentPage.PageLink).QueryDistinctAccess(AccessLevel.Create))
			{
				this.newArticle.Visible = false;
			}
				
		}

		public string RandomArticle()
		{
			// The article is chosen by WikiManager.GetRandomArticle within the current page's
			// wiki.
			PageData p = this.GetPage(WikiManager.Instance.GetRandomArticle(this.CurrentPage.PageLink));
			return p.LinkURL;
		}

		protected override string GetAscxUrl()
		{
			return "~/EPiServer.Research.Wiki/Units/Toolbox.ascx";
		}
	}
}
