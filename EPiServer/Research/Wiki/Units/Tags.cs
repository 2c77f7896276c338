using System;
using EPiServer.Common.Tags;
using EPiServer.Templates.RelatePlus;
using EPiServer.Templates.RelatePlus.Templates.PageEntity;
using EPiServer.Templates.RelatePlus.Templates.WikiX.Core.EntityBase;
using EPiServer.DataAbstraction;
using EPiServer.Research.Wiki.DynamicContent;
using EPiServer.Core;
using System.Web.UI.WebControls;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// Makes all tags on all articles in to links, so they can be clicked
    /// </summary>
    public class Tags : WikiElement
    {
        protected ListView lvTags;
        
        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.Load"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Asks for at most 20 tags. The null user means the cloud is not restricted to one
            // user's tags.
            TagCloud = TagHandler.GetTagCloud(PageEntityUtils.GetPageEntityType(CurrentPage), (EPiServer.Common.Security.IUser)null, 20);
            DataBind();
            base.OnLoad(e);
        }

        private TagCloud _tagcloud;

        /// <summary>
        /// Gets or sets the tag cloud.
        /// </summary>
        /// <value>The tag cloud.</value>
        public TagCloud TagCloud
        {
            get { return _tagcloud; }
            set { _tagcloud = value; }
        }

        /// <summary>
        /// Binds a data source to the invoked server control and all its child controls.
        /// </summary>
        public override void DataBind()
        {
            if (TagCloud != null)
            {
                lvTags.DataSource = TagCloud.Items;
                lvTags.DataBind();
            }
        }

        /// <summary>
        /// Renders the tag.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        protected string RenderTag(TagCloudItem item)
        {
            return string.Format(@"<h{0}><a rel=""rel"" href=""{1}"" title=""{2} {3}"">{4}</a></h{0}>",
            GetTagWeight(item),
            item.Tag.GetTagsUri(),
            item.Tag.GetNumberOfTaggedItems((EPiServer.Common.ISite)null),
            Translate("/general/numberoftaggeditems"),
            item.Tag.Name.FormatContentText());
        }

        /// <summary>
        /// Gets the weight of the tag.
        /// </summary>
        /// <param name="tagItem">The tag item.</param>
        /// <returns></returns>
        private int GetTagWeight(TagCloudItem tagItem)
        {
            int value;
            switch (tagItem.Weight)
            {
                case 1:
                case 2:
                    value = 6;
                    break;
                case 3:
                case 4:
                    value = 5;
                    break;
                case 5:
                case 6:
                    value = 4;
                    break;
                case 7:
                case 8:
                    value = 3;
                    break;
                case 9:
                    value = 2;
                    break;
                case 10:
                    value = 1;
                    break;
                default:
                    value = 6;
                    break;
            }

            return value;
        }



        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/Tags.ascx";
        }
    }
}
