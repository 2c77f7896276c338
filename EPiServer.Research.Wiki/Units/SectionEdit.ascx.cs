/*
 * Edit form for wiki articles and sections. On load it registers the TinyMCE scripts and a startup
 * script listing the article's attachments. It then decides from the edited page's type whether it
 * handles an article, and on the first load fills the fields from the edited page or from a new
 * article's name. Saving updates the page, creates a section under the page given by the add
 * parameter, or creates a new article, and then redirects. Editing takes a lock through
 * EditManager, which both save and cancel release.
 */
using System;
using System.Text;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Research.Wiki.Core;
using EPiServer.Web.WebControls;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Web;
using System.Linq;
using EPiServer.Web.Hosting;
using System.IO;

namespace EPiServer.Research.Wiki.Units
{
	public class SectionEdit : UserControlBase
	{
		/// <summary>
		/// Image extensions, in lower case with the dot, compared against Path.GetExtension of each
		/// attachment to split images from other files.
		/// </summary>
		private const string images = ".png,.jpg,.gif,.jpeg";

		protected Panel Panel1;
		protected Translate Translate1;
		protected TextBox EditName;
		protected RequiredFieldValidator NameValidator;
		protected HtmlGenericControl Div1;
		protected Translate Translate2;
		protected DropDownList TypeList;
		protected HtmlGenericControl Div2;
		protected Translate Translate3;
		protected CheckBox EditShowTOC;
		protected HtmlGenericControl Div3;
		protected Translate Translate4;
		protected ListBox EditCategories;
		protected Translate Translate6;
		protected TextBox BodyText;
		protected Translate Translate5;
		protected TextBox EditComment;
		protected Button SaveBtn;
		protected Button CancelBtn;

		private bool isArticle = false;
		public bool IsArticle
		{
			get
			{
				return isArticle;
			}
			set
			{
				isArticle = value;
			}
		}

		/// <summary>
		/// Builds the startup script: a PrepareTinyPlugin call with image and file menus when the
		/// article has attachments, plus a repeating callback while an existing page is being
		/// edited. Each menu is a JavaScript array literal, "[]" when empty.
		/// </summary>
		public string ConstructTinyScript()
		{
			bool toolbar = false;

			//attachements!
			PageData article = WikiManager.Instance.GetWikiArticle(CurrentPage);
			UnifiedDirectory ud = article.GetPageDirectory(false);

			string gImages = "[]", gFiles = "[]";

			if (ud != null)
			{
				var qFiles = from ff in ud.GetFiles()
				             where !images.Split(',').Contains(Path.GetExtension(ff.Name).ToLower())
							 select ff.Name;

				var qImages = from ff in ud.GetFiles()
							 where images.Split(',').Contains(Path.GetExtension(ff.Name).ToLower())
							 select ff.Name;

				// imgMenu holds the non-image files and feeds gFiles, while fileMenu holds the
				// images and feeds gImages.
				string[] imgMenu = qFiles.ToArray();
				string[] fileMenu = qImages.ToArray();
				if (imgMenu.Length > 0)
				{
					gFiles = "[";
					foreach (string img in imgMenu)
					{
						// Example: an attachment "a.pdf" yields "[{title:'a.pdf',
						// onclick:function(){insertContent('[[file:a.pdf]]');}}]" once the
						// trailing comma is trimmed and the closing bracket added.
						gFiles += "{title:'" + HttpUtility.JavaScriptStringEncode(img) + "', onclick:function(){insertContent('[[file:" + HttpUtility.JavaScriptStringEncode(img) + "]]');}}," ;
					}
					gFiles = gFiles.TrimEnd(',');
					gFiles += "]";

					toolbar = true;
				}
				if (fileMenu.Length > 0)
				{
					gImages = "[";
					foreach (string img in fileMenu)
					{
						gImages += "{title:'" + HttpUtility.JavaScriptStringEncode(img) + "', onclick:function(){insertContent('[[image:" + HttpUtility.JavaScriptStringEncode(img) + "]]');}}," ;
					}
					gImages = gImages.TrimEnd(',');
					gImages += "]";

					toolbar = true;
				}
			}

			string fileIcon = EPiServer.Configuration.Settings.Instance.SiteUrl.AbsoluteUri + "EPiServer.Research.Wiki/img/document_attachment.png";
			string fileText = Translate("/wiki/edit/filetext");
			string imgText = Translate("/wiki/edit/imgtext");

			var script = new StringBuilder();
			// The plugin setup is emitted only when at least one attachment exists.
			if( toolbar )
				script.Append("PrepareTinyPlugin(" + gImages + "," + gFiles + ",'" + fileIcon + "','" + fileText + "','" + imgText + "');");

			if (!string.IsNullOrEmpty(this.Request["edit"]))
			{
				// While a page is being edited, DoCallBack requests the current page URL with
				// editCallback set to the edited page every 20000 ms and then schedules itself
				// again.
				script.Append("function DoCallBack(){")
				      .Append("$.getJSON(\"" + this.CurrentPage.LinkURL + "&editCallback=" + this.Request["edit"] + "\", function(result) {});")
				      .Append("setTimeout ( \"DoCallBack()\", 20000 );")
				      .Append("}")
				      .Append("setTimeout(\"DoCallBack()\",20000);");
			}

			return script.ToString();
		}

		/// <summary>
		/// The page loaded for editing. It is set only on the first load of an edit, and
		/// PopulateCategories reads it to preselect that page's categories.
		/// </summary>
		protected PageData ActivePage;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			(this.Page as TemplatePage).RegisterScriptFile("~/EPiServer.Research.Wiki/tiny_mce/tiny_mce3211/tiny_mce.js");
			(this.Page as TemplatePage).RegisterScriptFile(EPiServer.UriSupport.ResolveUrlFromUIBySettings("Javascript/system.js"));
			(this.Page as TemplatePage).RegisterScriptFile(EPiServer.UriSupport.ResolveUrlFromUIBySettings("Javascript/system.aspx"));
			(this.Page as TemplatePage).RegisterScriptFile(EPiServer.UriSupport.ResolveUrlFromUtilBySettings("Javascript/episerverscriptmanager.js"));
			
			string startScript = ConstructTinyScript();
			this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SetupTinyMCE", startScript, true);

			if (!string.IsNullOrEmpty(this.Request["edit"]))
			{// article or section edit...
				// Article and Root pages are edited as articles, anything else as a section.
				// Without an edit parameter, IsArticle keeps whatever value was assigned to the
				// property.
				if (this.GetPage(PageReference.Parse(this.Request["edit"])).PageTypeName == "[Wiki] Article" || this.GetPage(PageReference.Parse(this.Request["edit"])).PageTypeName == "[Wiki] Root")
					IsArticle = true;
				else
					IsArticle = false;
			}

			if (!IsPostBack && !string.IsNullOrEmpty(this.Request["edit"]))
			{//načteme editovanou stránku...

				PageData p = this.GetPage(PageReference.Parse( this.Request["edit"] ));
				ActivePage = p;
				EditName.Text = p.PageName;
				BodyText.Text = (string)p["MainBody"];
				// The TOC box is ticked only for article pages whose ShowTOC property has a value;
				// a page with no Style is treated as a Section.
				EditShowTOC.Checked = p.PageTypeName == "[Wiki] Article" && p["ShowTOC"] != null;
				TypeList.Items.FindByValue((string)p["Style"] ?? "Section").Selected = true;

				// If the lock cannot be obtained, the user is sent back to the page without
				// editing.
				if (!EditManager.Instance.GetLock(p.PageLink))
				{
					Response.Redirect(p.LinkURL, true);
				}
			}
			else if (!IsPostBack && HttpContext.Current.Items["ArticleName"] != null)
			{//inicializujeme nový článek - podle zadaného URL
				// The route value is already unescaped but for '+'; Mono's UrlDecode would garble its non-ASCII letters.
				EditName.Text = Uri.UnescapeDataString(HttpContext.Current.Items["ArticleName"].ToString().Replace('+', ' '));
			}


			if (!IsPostBack)
			{
				// This runs after ActivePage is set above, so an edited article's categories come
				// up selected.
				if (IsArticle)
					PopulateCategories();

				this.DataBind();
			}
		}

		public void CancelBtn_Click(object sender, System.EventArgs e)
		{
			//odstraníme zámek, pokud je
			if ((!string.IsNullOrEmpty(this.Request["edit"])))
				EditManager.Instance.ReleaseLock(PageReference.Parse( Request["edit"]) );

			Response.Redirect(this.CurrentPage.LinkURL);
		}

		/// <summary>
		/// Chooses a branch by request parameter. An edit value updates the page and releases its
		/// lock, and an add value creates a section under the given page. Otherwise a new article
		/// is created under the current page, but only when IsArticle is set; with none of these
		/// the click does nothing.
		/// </summary>
		public void SaveBtn_Click(object sender, System.EventArgs e)
		{
			PageReference pr;
			if ((!string.IsNullOrEmpty(this.Request["edit"])))
			{//máme uložit úpravu...
				pr = PageReference.Parse(this.Request["edit"]);
				if (IsArticle)
				{
					WikiManager.Instance.UpdateArticle(pr, EditName.Text, BodyText.Text, EditComment.Text, EditShowTOC.Checked, GetSelectedCategories());
				}
				else
				{
					WikiManager.Instance.UpdateSection(pr, EditName.Text, TypeList.SelectedValue, BodyText.Text, EditComment.Text);
				}
				//odstraníme zámek, pokud je
				EditManager.Instance.ReleaseLock(pr);

				Response.Redirect(GetPage(pr).LinkURL);
			}
			else if (!string.IsNullOrEmpty(this.Request["add"]))
			{//ukládáme novou sekci

				pr = PageReference.Parse(this.Request["add"]);

				//ukládáme novou sekci
				PageReference sNew = WikiManager.Instance.CreateNewSection(pr, EditName.Text, TypeList.SelectedValue, BodyText.Text, EditComment.Text, pr);
				Response.Redirect(GetPage(sNew).LinkURL);

			}
			else if (IsArticle)
			{ //add nebo edit článku

				// The name and text come from the form, and the route name held in
				// HttpContext.Items is passed along with them.
				pr = WikiManager.Instance.CreateNewArticle(CurrentPage.PageLink, EditName.Text, BodyText.Text, EditComment.Text, (string)HttpContext.Current.Items["ArticleName"], EditShowTOC.Checked, GetSelectedCategories());
				Response.Redirect(GetPage(pr).LinkURL);
			}

		}

		/// <summary>
		/// Fills the category list from the wiki root's WikiCategories, sorted by name, and clears
		/// the list first so entries are never doubled. When the root has no such property, the
		/// list is left untouched.
		/// </summary>
		protected void PopulateCategories()
		{
			CategoryList cl = WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink)["WikiCategories"] as CategoryList;
			if (cl == null)
				return;

			var sortedItems = from id in cl
			                  select new ListItem()
			                         	{
											Text = Category.Find(id).Name,
											Selected = ActivePage != null && ActivePage.Category.MemberOf(id),
											Value = id.ToString()
			                  };

			ListItem[] dsArr = sortedItems.OrderBy(li => li.Text).ToArray();

			EditCategories.Items.Clear();
			EditCategories.Items.AddRange(dsArr);
		}

		/// <summary>
		/// Returns the ids of the selected categories, or an empty array when none is selected.
		/// </summary>
		private int[] GetSelectedCategories()
		{
			List<int> sel = new List<int>();
			foreach (ListItem li in EditCategories.Items)
			{
				if (li.Selected)
					sel.Add(int.Parse(li.Value));
			}
			return sel.ToArray();
		}

		/// <summary>
		/// True only when the wiki root has a WikiCategories list with at least one entry.
		/// </summary>
		protected bool HasCategories()
		{
			CategoryList cl = WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink)["WikiCategories"] as CategoryList;
			if (cl == null)
				return false;

			if (cl.Count == 0)
				return false;

			return true;
		}

	}
}
