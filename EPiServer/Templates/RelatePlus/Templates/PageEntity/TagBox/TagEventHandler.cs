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

        /// <summary>
        /// Shared by every module instance, so that only one of them registers the handler.
        /// </summary>
        private static readonly object initLock = new object();

        public void Dispose()
        {
        }

        /// <summary>
        /// Call to initialize events (only once).
        /// </summary>
        public void Init(HttpApplication context)
        {
            // Several module instances can run Init; the static lock and flag stop a second
            // registration.
            lock(initLock)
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
