using System;
using EPiServer.Common;
using EPiServer.Common.Cache;
using EPiServer.Core;
using EPiServer.Templates.RelatePlus;
using EPiServer.Security;
using EPiServer.Templates.RelatePlus.Templates.WikiX.Core.EntityBase;
using EPiServer.Web;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity
{
    /// <summary>
    /// Represent an entity that is connected to a specific PageData.
    /// </summary>
    public abstract class PageEntity : FrameworkEntityBase, ISiteAssignable
    {
        private readonly string[] _casheKey;
        private Guid _pageGUID;
        private PageEntityTypes _entityType;
        private int _siteID;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PageEntity class.
        /// </summary>
        /// <param name="pageReference">The page reference.</param>
        /// <param name="site">The site.</param>
        public PageEntity(PageReference pageReference, ISite site)
            : this(pageReference, site, PageEntityTypes.Undefined)
        { }

        /// <summary>
        /// Initializes a new instance of the PageEntity class.
        /// </summary>
        /// <param name="pageReference">The page reference.</param>
        /// <param name="site">The site.</param>
        /// <param name="entityType">Type of the entity.</param>
        public PageEntity(PageReference pageReference, ISite site, PageEntityTypes entityType)
            : this(-1, site != null ? site.ID : -1, PermanentLinkUtility.FindGuid(pageReference), entityType)
        { }

        /// <summary>
        /// Initializes a new instance of the PageEntity class.
        /// </summary>
        /// <param name="pageGuid">The page GUID.</param>
        /// <param name="site">The site.</param>
        public PageEntity(Guid pageGuid, ISite site)
            : this(pageGuid, site, PageEntityTypes.Undefined)
        { }

        /// <summary>
        /// Initializes a new instance of the PageEntity class.
        /// </summary>
        /// <param name="pageGuid">The page GUID.</param>
        /// <param name="site">The site.</param>
        /// <param name="entityType">Type of the entity.</param>
        public PageEntity(Guid pageGuid, ISite site, PageEntityTypes entityType)
            : this(-1, site != null ? site.ID : -1, pageGuid, entityType)
        { }
        #endregion

        /// <summary>
        /// Starts empty, which makes PageLink resolve it from the GUID on first access.
        /// </summary>
        private PageReference _pageLink = PageReference.EmptyReference;

        #region Protected Constructors
        /// <summary>
        /// Initializes a new instance of the PageEntity class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="siteID">The site ID.</param>
        /// <param name="pageGuid">The page GUID.</param>
        /// <param name="entityType">Type of the entity.</param>
        internal protected PageEntity(int id, int siteID, Guid pageGuid, PageEntityTypes entityType)
            : base(id)
        {
            SiteID = siteID;
            PageGUID = pageGuid;
            EntityType = entityType;
            _casheKey = ConstructCacheKey(id);
        }

        /// <summary>
        /// Initializes a new instance of the PageEntity class.
        /// </summary>
        internal protected PageEntity()
            : base(-1)
        {
        }
        #endregion Protected Constructors

        #region Overridden and implemented members
        /// <summary>
        /// Gets the cache key.
        /// </summary>
        /// <value>The cache key.</value>
        public override string[] CacheKey
        {
            get { return _casheKey; }
        }

        /// <summary>
        /// Gets the page reference.
        /// </summary>
        /// <value>The page link.</value>
        public PageReference PageLink
        {
            get
            {
                // The lookup is cached only once it gives a non-empty reference. An unresolved
                // GUID is looked up again on every access.
                if (PageReference.IsNullOrEmpty(_pageLink))
                {
                    _pageLink = PermanentLinkUtility.FindPageReference(PageGUID);
                }
                return _pageLink;
            }
        }

        /// <summary>
        /// Gets or sets the page GUID.
        /// </summary>
        /// <value>The page GUID.</value>
        public Guid PageGUID
        {
            get { return _pageGUID; }
            private set { _pageGUID = value; }
        }

        /// <summary>
        /// Gets the type of the entity.
        /// </summary>
        /// <value>The type of the entity.</value>
        public PageEntityTypes EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }

        public int SiteID
        {
            get { return _siteID; }
            set { _siteID = value; }
        }
        #endregion

        #region Internal Members
        /// <summary>
        /// Constructs the cache key.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        internal static string[] ConstructCacheKey(int id)
        {
            return new[] { "PageEntity", "PageEntity", id.ToString() };
        }

        /// <summary>
        /// Constructs the cache key.
        /// </summary>
        /// <param name="guid">The GUID.</param>
        /// <returns></returns>
        internal static string[] ConstructCacheKey(Guid guid)
        {
            return new[] { "PageEntity", "PageEntity", guid.ToString() };
        }


        /// <summary>
        /// Gets the site.
        /// </summary>
        /// <value>The site.</value>
        public ISite Site
        {
            // Resolved on every access. A site ID of -1 comes from a null site at construction.
            get { return SiteHandler.GetSite(SiteID); }
        }

        #endregion Internal Members
    }
}
