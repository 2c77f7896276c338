using System.Web;
using EPiServer;
using EPiServer.Core;
using EPiServer.Templates.RelatePlus.Templates.PageEntity;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity.TagBox
{
    /// <summary>
    /// Event handler to listen and respond to events related to tags and PageEntities
    /// </summary>
    public class TagEventHandler : IHttpModule
    {
        /// <summary>
        /// Flag to indicate if the initializatiion has been performed.
        /// </summary>
        private static bool isInitialized = false;

        public void Dispose()
        {
        }

        /// <summary>
        /// Call to initialize events (only once).
        /// </summary>
        public void Init(HttpApplication context)
        {
            // The lock is on this instance, while several module instances can run Init. The
            // static flag is what stops a second registration.
            lock(this)
            {
                if (!isInitialized)
                {
                    DataFactory.Instance.DeletingPage += new PageEventHandler(DeletingPage);
                    isInitialized = true;
                }
            }
        }
        /// <summary>
        /// Method to handle page deleted event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeletingPage(object sender, PageEventArgs e)
        {
            if (!PageReference.IsNullOrEmpty(e.PageLink))
            {
                // When the wastebasket itself is being emptied, each child inside it loses its
                // entity.
                if (DataFactory.Instance.IsWastebasket(e.PageLink))
                {
                    PageDataCollection childPages = DataFactory.Instance.GetChildren(e.PageLink);
                    foreach (PageData pageBeingDeleted in childPages)
                    {
                        DeletePageEntityByPageData(pageBeingDeleted);
                    }
                }
                else
                {
                    // Only the page itself is handled here; entities of its descendants are not
                    // removed.
                    DeletePageEntityByPageData(DataFactory.Instance.GetPage(e.PageLink));
                }
            }
        }

        /// <summary>
        /// Deletes page entity by page data.
        /// </summary>
        /// <param name="pageBeingDeleted">The page being deleted.</param>
        private void DeletePageEntityByPageData(PageData pageBeingDeleted)
        {
            // Pages that were never tagged have no entity, and this does nothing for them.
            PageEntity pageEntity = PageEntityHandler.GetPageEntityByGUID(pageBeingDeleted.PageGuid);
            if (pageEntity != null)
            {
                PageEntityHandler.RemovePageEntity(pageEntity);
            }
        }
    }
}
