/*
 * Lists every saved version of the article that owns the current page, and lets permitted users
 * restore either one section version or the whole article. OnLoad fills pvc and binds it to the
 * Sections repeater, and getItem supplies the repeater's columns. Both command handlers use the
 * command argument as a row index into pvc.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Web;
using EPiServer.Web.WebControls;
using EPiServer.Research.Wiki;
using EPiServer.Research.Wiki.Properties;

namespace EPiServer.Research.Wiki.Units
{

	public partial class ArticleHistory : UserControlBase
	{
		#region Declarations

		PageVersionCollection pvc;
		string page;

		#endregion
		#region Implementation

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Versions are reloaded on every request. ASP.NET raises the command handlers after
			// OnLoad, so they rely on this list keeping the order it had when the row indexes were
			// rendered.
			pvc = WikiManager.Instance.ListAllArticleVersions(WikiManager.Instance.GetWikiArticle(this.CurrentPage).PageLink);
			Sections.DataSource = pvc;
			this.DataBind();
		}

        public bool isVisible()
        {
            PageData current = WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink);

            // The wiki root's VersionManagement setting gates restores; when it is absent,
            // everyone passes.
            PropertyAccessLevel p = current.Property["VersionManagement"] as PropertyAccessLevel;
            if (p != null)
            {
                if (!p.CheckAllowed(CurrentPage))
                {
                    return false;
                }
            }
            return true;
        }

		#endregion

		#region Properties

		public String PageID
		{
			set { page = value; }
		}

		#endregion

		#region Bindable Methods

		/// <summary>
		/// Saved is shown as short date plus short time. Difference loads that version's page and
		/// returns its EditComment, or an empty string when none is set. Any unknown part also
		/// returns an empty string.
		/// </summary>
		public string getItem(object dataitem, string part)
		{
			PageVersion pv = dataitem as PageVersion;
			if (part == "Status")
			{
				return Convert.ToString(pv.Status);
			}
			else if (part == "By")
			{
				return pv.SavedBy;
			}
			else if (part == "Saved")
			{
				return pv.Saved.ToShortDateString() + " " + pv.Saved.ToShortTimeString();
			}
			else if (part == "Section")
			{
				return pv.Name;
			}
			else
			{
				PageData pd = DataFactory.Instance.GetPage(pv.ID);
				if (part == "Difference")
				{
					if (pd.Property["EditComment"] != null)
					{
						return pd.Property["EditComment"].ToString();
					}
				}
				return "";
			}
		}

		#endregion

		#region Events

		public void SectionUpdate(Object sender, CommandEventArgs e)
		{
			// Users who fail isVisible are redirected back without a restore.
			int index = Convert.ToInt32(e.CommandArgument.ToString());
			PageVersion pv = pvc[index];
			if (isVisible())
			{
				try
				{
					WikiManager.Instance.RestoreToVersion(pv.ID, pv.Saved);
				}
				catch (Exception)
				{
					throw;
				}
			}
			Response.Redirect(this.CurrentPage.LinkURL);
		}

		public void ArticleUpdate(Object sender, CommandEventArgs e)
		{
			int index = Convert.ToInt32(e.CommandArgument.ToString());
			PageVersion pv = pvc[index];
			if (isVisible())
			{
				try
				{
					WikiManager.Instance.RestoreEntireArticle(pv.ID, pv.Saved);
				}
				catch (Exception)
				{
					throw;
				}
			}
			Response.Redirect(this.CurrentPage.LinkURL);
		}


		#endregion
	}
}
