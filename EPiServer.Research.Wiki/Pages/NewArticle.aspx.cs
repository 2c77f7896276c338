/*
 * Sets the new-article page title from the /wiki/general/newarticle translation.
 */
using System;
using System.Web.UI;
using EPiServer.Research.Wiki.Core;

namespace EPiServer.Research.Wiki.Pages
{
	/// <summary>
	/// Wiki New article page
	/// </summary>
	public partial class NewArticle : WikiPageBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			Title = Translate("/wiki/general/newarticle");
		}
	}
}
