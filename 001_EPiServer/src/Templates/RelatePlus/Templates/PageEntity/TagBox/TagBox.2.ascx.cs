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
                InputHidden.Value = strResult.TrimEnd(',');
            }
        }
    }
    
}
