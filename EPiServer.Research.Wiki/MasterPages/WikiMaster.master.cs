/*
 * Code-behind for the wiki master page: it only declares the form, the stylesheet link and three
 * content placeholders for content pages; loading does nothing.
 */
using System;
using EPiServer.Core;
using EPiServer.Personalization;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EPiServer.Configuration;

namespace EPiServer.Research.Wiki.MasterPages
{
	public class WikiMaster : System.Web.UI.MasterPage
	{
		protected HtmlLink Link1;
		protected HtmlForm mainForm;
		protected ContentPlaceHolder LeftColumn;
		protected ContentPlaceHolder ArticleMenuContent;
		protected ContentPlaceHolder MainContent;

		protected void Page_Load(object sender, EventArgs e)
		{
		}
	}
}
