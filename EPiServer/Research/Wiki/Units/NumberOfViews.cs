/*
 * Dynamic-content control that shows how many visits the current wiki article has. The count comes
 * from a page entity, which is looked up or created for the article.
 */
using System;
using EPiServer.Research.Wiki.DynamicContent;
using EPiServer.Core;
using EPiServer.Templates.RelatePlus.Templates.PageEntity;
using EPiServer.Templates.RelatePlus.Templates.WikiX.Core.EntityBase;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// Shows how many times the current article has been viewed
    /// </summary>
    public class NumberOfViews : WikiElement
    {
        private EPiServer.Templates.RelatePlus.Templates.PageEntity.PageEntity _currentPageEntity;
        /// <summary>
        /// The entity is resolved in this order: the cached field, then a GUID saved in ViewState,
        /// then a lookup by the current page's GUID. Non-article pages return null, but only after
        /// those lookups run.
        /// </summary>
        public EPiServer.Templates.RelatePlus.Templates.PageEntity.PageEntity CurrentPageEntity
        {
            get
            {
                
                if (_currentPageEntity == null)
                {
                    if (ViewState["currentPageEntityGUID"] != null)
                    {
                        _currentPageEntity =
                            PageEntityHandler.GetPageEntityByGUID(
                                (Guid)ViewState["currentPageEntityGUID"]);
                    }
                }
                if (_currentPageEntity == null)
                _currentPageEntity = PageEntityHandler.GetPageEntityByGUID(CurrentPage.PageGuid);
                if (CurrentPage.PageTypeName != "[Wiki] Article") return null;
                if (_currentPageEntity == null)
                {
                    // If no entity exists, one is created for the current site from the type given
                    // by PageEntityUtils. The instance returned by AddPageEntity replaces the
                    // local one.
                    _currentPageEntity = (EPiServer.Templates.RelatePlus.Templates.PageEntity.PageEntity) Activator.CreateInstance(PageEntityUtils.GetPageEntityType(CurrentPage), CurrentPage.PageGuid, EPiServer.Common.SiteHandler.CurrentSite);
                    _currentPageEntity = PageEntityHandler.AddPageEntity(_currentPageEntity);
                }
                return _currentPageEntity;
            }
            set
            {
                _currentPageEntity = value;
                // Stores the GUID so a later postback can reload the entity. Assigning null clears
                // it.
                ViewState["currentPageEntityGUID"] = value != null ? value.PageGUID : (Guid?) null;
            }
        }

        public string NumViews
        {
            get
            {
                // Pages that are not articles show an empty string instead of a count.
                if (CurrentPageEntity == null) return string.Empty;
                return CurrentPageEntity.GetNumVisits().ToString();
            }
        }

        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/NumberOfViews.ascx";
        }
    }
}
