/*
 * Keeps an editable tag list for the current page, carried between requests in a hidden field as
 * comma-joined "id|name" entries. The first load fills Tags from the page entity's tags, or
 * empties it when the page has no entity. The button rebuilds Tags from that field plus the typed
 * name, raises ClientDataAvailable, then rewrites the field from whatever Tags then holds.
 */
using System;
using EPiServer;
using EPiServer.Common.Tags;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity.TagBox
{
    public partial class TagBox : EPiServer.UserControlBase
    {
        protected HtmlInputText AutocompleteInputText;
        protected LinkButton AutocompleteInputButton;
        protected HtmlInputHidden InputHidden;

        public TagCollection Tags { get; set; }

        private PageEntity _currentPageEntity;

        public event EventHandler ClientDataAvailable;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

			if (!IsPostBack)
			{
				_currentPageEntity = PageEntityHandler.GetPageEntityByGUID(base.CurrentPage.PageGuid);
				TagCollection localTags = new TagCollection();

				if (_currentPageEntity == null)
				{
					Tags = new TagCollection();
				}
				else
				{
					foreach (EntityTag et in _currentPageEntity.EntityTags)
						localTags.Add(et.Tag);

					Tags = localTags;
				}

				InitInputHidden();
				DataBind();
			}
        }

        /// <summary>
        /// Sets Tags from the hidden field's "id|name" list and the name typed in the input, and
        /// hands them on through ClientDataAvailable; then shows the tags that were kept.
        /// </summary>
        protected void AutocompleteInputButton_Click(object sender, EventArgs e)
        {
            TagCollection tags = new TagCollection();
            // Only the text after the first '|' is kept, so "3|news,7|sport" gives new tags named
            // news and sport without their IDs; an entry with no '|' is taken whole, since
            // IndexOf's -1 plus one is 0.
            foreach (string entry in InputHidden.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                tags.Add(new Tag(entry.Substring(entry.IndexOf('|') + 1)));
            if (AutocompleteInputText.Value.Trim().Length > 0)
                tags.Add(new Tag(AutocompleteInputText.Value.Trim()));
            Tags = tags;

            // Raised before the hidden field is rewritten, so a handler that sets Tags, as
            // TagBoxPlugin does after saving, decides which tags are shown next.
            if (ClientDataAvailable != null)
                ClientDataAvailable(this, EventArgs.Empty);

            AutocompleteInputText.Value = string.Empty;
            InitInputHidden();
            DataBind();
        }

        private void InitInputHidden()
        {
            string strResult = string.Empty;

            if (Tags == null)
            {
                InputHidden.Value = string.Empty;
            }
            else
            {
                foreach (Tag ta in Tags)
                {
                    strResult  += string.Format("{0}|{1},", ta.ID, ta.Name);
                }
                // Drops the trailing separator; an empty Tags gives an empty field, the same as
                // null.
                InputHidden.Value = strResult.TrimEnd(',');
            }
        }
    }
    
}
