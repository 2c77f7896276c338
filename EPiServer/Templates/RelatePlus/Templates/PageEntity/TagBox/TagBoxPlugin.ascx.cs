using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.Configuration;
using System.Web.UI.HtmlControls;
using EPiServer;
using EPiServer.Common;
using EPiServer.Common.Cache;
using EPiServer.Common.Data;
using EPiServer.Common.Security;
using EPiServer.Common.Tags;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Filters;
using EPiServer.Personalization;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.Templates.RelatePlus.Templates.PageEntity;
using EPiServer.Web.WebControls;
using EPiServer.Community;
using EPiServer.Community.Context;
using System.Web.UI.WebControls;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity.TagBox
{
    /// <summary>
    /// Tag GUI Box plugin.
    /// Hosts the tag control and a button.
    /// The button takes tags selected in the control and applies them to the current page.
    /// </summary>
    [GuiPlugIn(DisplayName = "TagBox", Description = "Tagging control for PageEntity", Area = PlugInArea.EditPanel, Url = "~/Templates/PageEntity/TagBox/TagBoxPlugin.ascx")]
    public class TagBoxPlugin : UserControlBase
    {
        /// <summary>
        /// The currently active PageEntity.
        /// </summary>
        private PageEntity _currentPageEntity;

        protected TagBox TagBoxCtrl;

        #region Page Handlers

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            TagBoxCtrl.ClientDataAvailable += new EventHandler(TagBoxCtrl_ClientUpdate);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsPostBack)
            {
                // On the first load, shows the page's existing tags. A page with no entity starts
                // with an empty list.
                _currentPageEntity = PageEntityHandler.GetPageEntityByGUID(CurrentPage.PageGuid);
                if (_currentPageEntity != null)
                {
                    TagBoxCtrl.Tags = GetTagsFromCurrentEntity();
                }
                else
                {
                    TagBoxCtrl.Tags = new TagCollection();
                }

                DataBind();
            }
        }

        /// <summary>
        /// Saves the tags posted by the client to this page's entity, and creates the entity first
        /// if the page has none.
        /// </summary>
        protected void TagBoxCtrl_ClientUpdate(object sender, EventArgs e)
        {
            _currentPageEntity = PageEntityHandler.GetPageEntityByGUID(CurrentPage.PageGuid);
            PageEntity newPageEntity;

            // A page whose type has no entity class cannot be tagged: nothing is stored, and the
            // box shows no tags.
            if (_currentPageEntity == null && PageEntityUtils.GetPageEntityType(CurrentPage) == null)
            {
                TagBoxCtrl.Tags = new TagCollection();
                return;
            }

            //If there is no existing page entity create a new one
            if (_currentPageEntity == null)
            {
                // The entity type is picked from the page and built with the (Guid, ISite)
                // constructor. It is cloned after being added, and saved with UpdatePageEntity
                // below.
                newPageEntity = (PageEntity)PageEntityHandler.AddPageEntity((PageEntity)Activator.CreateInstance(
                    PageEntityUtils.GetPageEntityType(CurrentPage), new object[] { CurrentPage.PageGuid, SiteHandler.CurrentSite }))
                    .Clone();
            }
            else
            {
                newPageEntity = (PageEntity)_currentPageEntity.Clone();
            }

            //Handle the Deletion of tags.
            if (TagBoxCtrl.Tags.Count == 0)
            {
                // An empty posted list removes every tag, since SelectiveAdd is not called to
                // remove them.
                newPageEntity.EntityTags.Clear();
            }
            else
            {
                newPageEntity.EntityTags.SelectiveAdd(TagBoxCtrl.Tags, CommunitySystem.CurrentContext.DefaultSecurity.CurrentUser);
            }

            PageEntityHandler.UpdatePageEntity(newPageEntity);
            _currentPageEntity = newPageEntity; //Cache the current entity to avoid further calls to the database.
            // Reads the tags back after the save, so the control shows what was stored.
            TagBoxCtrl.Tags = GetTagsFromCurrentEntity();
        }
        #endregion

        #region Helpers
        private TagCollection GetTagsFromCurrentEntity()
        {
            TagCollection tc = new TagCollection();

            // Needs _currentPageEntity to be set, or this throws.
            foreach (EntityTag et in _currentPageEntity.EntityTags)
            {
                tc.Add(et.Tag);
            }
            return tc;
        }
        #endregion

    }
}
