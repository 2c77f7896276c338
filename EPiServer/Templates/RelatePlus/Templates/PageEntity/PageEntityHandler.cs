/*
 * Gives static, cached access to PageEntity objects built on PageEntityFactory. Reads go through
 * CacheHandler.GetCachedObject with a factory delegate, its arguments and a cache key, so the
 * factory is called only when the cache has no entry. Writes call the factory first and then evict
 * the affected entries. The list key is always evicted, so the next GetPageEntities reloads the
 * list. Queries are passed on to QueryHandler.
 */
using System;
using EPiServer.Common;
using EPiServer.Common.Queries;
using EPiServer.Common.Cache;
using EPiServer.Common.MultiLanguage;
using EPiServer.Common.Data;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity
{
    public class PageEntityHandler
    {
		#region Delegates

		/// <summary>
		/// Each delegate wraps one factory overload, so CacheHandler can call it with an argument
		/// array on a cache miss.
		/// </summary>
		internal delegate PageEntity GetPageEntityByGUIDDelegate(Guid guid);
        internal static GetPageEntityByGUIDDelegate _getPageEntityByGUIDDelegate = new GetPageEntityByGUIDDelegate(PageEntityFactory.GetPageEntity);

		internal delegate PageEntity GetPageEntityByIDDelegate(Int32 id);
        internal static GetPageEntityByIDDelegate _getPageEntityByIDDelegate = new GetPageEntityByIDDelegate(PageEntityFactory.GetPageEntity);

		internal delegate PageEntityCollection GetPageEntityListDelegate();
        internal static GetPageEntityListDelegate _getPageEntityListDelegate = new GetPageEntityListDelegate(PageEntityFactory.GetPageEntities);

		#endregion

        /// <summary>
        /// Together with "PageEntity", this forms the cache key of the full entity list.
        /// </summary>
        internal const string TPR_LIST_CACHE_KEY = "PageEntityList";

		#region Get Methods

        public static PageEntity GetPageEntityByGUID(Guid guid)
        {
            // An empty GUID returns null without touching the cache or the factory.
            if (guid.Equals(Guid.Empty))
            {
                return null;
            }
            return (PageEntity)CacheHandler.GetCachedObject(_getPageEntityByGUIDDelegate, new object[] { guid }, PageEntity.ConstructCacheKey(guid));
        }

        public static PageEntity GetPageEntity(Int32 id)
        {
            // An id that fails IsValidId returns null without a lookup.
            if (!EntityValidator.IsValidId(id))
                return null;

            return (PageEntity)CacheHandler.GetCachedObject(_getPageEntityByIDDelegate, new object[] { id }, PageEntity.ConstructCacheKey(id));
        }

        /// <summary>
        /// Sends a call to the PageEntityFactory and gets all the PageEntities
        /// </summary>
        /// <returns>Returns PageEntityCollection</returns>
        public static PageEntityCollection GetPageEntities()
        {
            return (PageEntityCollection)CacheHandler.GetCachedObject(_getPageEntityListDelegate, new object[] { }, new string[] { "PageEntity", TPR_LIST_CACHE_KEY });
        }

		#endregion

		#region Modify Methods

        public static PageEntity AddPageEntity(PageEntity pageEntity)
        {
			// A null entity is rejected before the factory is called.
			EntityValidator.ValidateIsNotNull(pageEntity, "pageEntity");

            PageEntity result = PageEntityFactory.AddPageEntity(pageEntity);
            // Only the list is evicted here; the single-entity cache entries are left as they are.
            CacheHandler.RemoveCachedObject(new string[] { "PageEntity", TPR_LIST_CACHE_KEY });
            return result;
        }

        public static void UpdatePageEntity(PageEntity pageEntity)
        {
			// The entity must already be committed; the validator checks this before the update.
			EntityValidator.ValidateIsCommittedEntity(pageEntity, "pageEntity");
            
			PageEntityFactory.UpdatePageEntity(pageEntity);
            // Both the entity's own entry and the list are evicted, so neither serves stale data.
            CacheHandler.RemoveCachedObject(pageEntity);
            CacheHandler.RemoveCachedObject(new string[] { "PageEntity", TPR_LIST_CACHE_KEY });
        }

        public static void RemovePageEntity(PageEntity pageEntity)
        {
			EntityValidator.ValidateIsCommittedEntity(pageEntity, "pageEntity");

            PageEntityFactory.RemovePageEntity(pageEntity);
            // This evicts the same entries as an update, so a removed entity is not served from
            // the cache.
            CacheHandler.RemoveCachedObject(pageEntity);
            CacheHandler.RemoveCachedObject(new string[] { "PageEntity", TPR_LIST_CACHE_KEY });
        }
		
		#endregion
        /// <summary>
        /// Populating the querie's result in the form of Strongly typed Pageentity collection using get query from QueryHandler
        /// </summary>
		public static PageEntityCollection GetQueryResult(PageEntityQuery tprq)
		{
			// QueryHandler runs the query and returns the results as a typed PageEntityCollection.
			return QueryHandler.GetQueryResult<PageEntity, PageEntityCollection>(tprq);
		}
    }
}
