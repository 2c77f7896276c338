/*
 * Web control that renders a taggable entity's tags as a comma-separated list of links. A
 * translated label comes before the list. The entity is kept across postbacks as an id plus a type
 * name in ViewState and is reloaded lazily through the framework's entity provider.
 */
using System;

using EPiServer.Common.Data;
using EPiServer.Common.Tags;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Common;
using EPiServer.Core;

namespace EPiServer.Templates.RelatePlus.Templates.WikiX.Core
{
    /// <summary>
    /// Displays the tags of a specified taggable entity
    /// </summary>
    [ToolboxData("<{0}:LinkedTags runat=server></{0}:LinkedTags>")]
    public class LinkedTags : WebControl
    {
        /// <summary>
        /// Cached for the current request. After a postback it is empty until the Entity getter
        /// rebuilds it from ViewState.
        /// </summary>
        private ITaggableEntity _entity;
        /// <summary>
        /// Gets or sets the entity.
        /// </summary>
        /// <value>The entity.</value>
        public ITaggableEntity Entity
        {
            get
            {
                // A rebuild happens only when both ViewState keys are present. If no provider
                // exists for the stored type, the entity stays null and nothing renders.
                if (_entity == null && ViewState["entityId"] != null && ViewState["entityType"] != null)
                {
                    Type type = Type.GetType((string)ViewState["entityType"]);
                    IEntityProvider entityProvider = EntityProviderHandler.GetEntityProvider(type);
                    if (entityProvider != null)
                    {
                        _entity = (ITaggableEntity)entityProvider.GetEntityInstance(type, Convert.ToInt32(ViewState["entityId"]));
                    }
                }
                return _entity;
            }
            set
            {
                _entity = value;
                if (value != null)
                {
                    ViewState["entityId"] = value.ID;
                    ViewState["entityType"] = FrameworkFactoryBase.GetTypeName(value.GetType());
                }
                else
                {
                    // Setting null clears all of this control's ViewState, not just the two entity
                    // keys.
                    ViewState.Clear();
                }
            }
        }

        /// <summary>
        /// Renders the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (Entity != null)
            {
                // The label is written only when there is at least one tag.
                if (Entity.Tags.Count > 0)
                {
                    writer.Write(string.Format("{0}&nbsp;{1}", LanguageManager.Instance.Translate("/general/tags"), " "));
                }
                for (int index = 0; index < Entity.Tags.Count; index++)
                {
                    // The link target comes from GetTagsUri and the title is the raw tag name. The
                    // visible text is passed through FormatContentText.
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, Entity.Tags[index].GetTagsUri().ToString());
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, Entity.Tags[index].Name);
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.Write(Entity.Tags[index].Name.FormatContentText());
                    writer.RenderEndTag();

                    // Separators go between tags only, so tags A, B and C render as "A, B, C".
                    if (index != Entity.Tags.Count - 1)
                    {
                        writer.Write(", ");
                    }
                }
            }
        }
    }
}
