/*
 * Page entity for wiki articles. Both constructors pass the WikiArticle entity type to the base
 * class.
 */
using System;
using System.ComponentModel;
using EPiServer.Common;
using EPiServer.Common.Data;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity
{
    /// <summary>
    /// Entity class for wiki articles.
    /// </summary>
    public class WikiArticlePageEntity : PageEntity
    {
        /// <summary>
        /// Used for a new entity created from a page GUID and a site.
        /// </summary>
        public WikiArticlePageEntity(Guid pageGuid, ISite site) :
            base(pageGuid, site, PageEntityTypes.WikiArticle)
        {
        }

        /// <summary>
        /// Matches the (id, siteId, pageGuid) order the provider uses when building from a row.
        /// </summary>
        public WikiArticlePageEntity(int id, int siteId, Guid pageGuid)
            : base(id, siteId, pageGuid, PageEntityTypes.WikiArticle)
        {
        }
    }
}
