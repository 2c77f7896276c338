using EPiServer.Common;
using EPiServer.Common.Cache;
using EPiServer.Common.Tags;
using EPiServer.Common.Data;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity
{
    /// <summary>
    /// Class representing a collection of PageEntities
    /// </summary>
    public class PageEntityCollection : CacheableCollectionBase<PageEntity, PageEntityCollection>
    {
    }
}
