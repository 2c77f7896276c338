/*
 * Entity provider for page entities, used through one shared instance. An entity is built either
 * by id, through PageEntityHandler, or from a data reader row by reflection. Both paths first
 * reject any type that is not derived from PageEntity.
 */
using System;
using System.Data;
using System.Data.Common;
using EPiServer.Common;
using EPiServer.Common.Tags;
using EPiServer.Common.Data;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity
{
    /// <summary>
    /// PageEntity provider class
    /// </summary>
    public class PageEntityProvider : IEntityProvider
    {
        /// <summary>
        /// GetProviderInstance returns this same object on every call.
        /// </summary>
        private static readonly PageEntityProvider _entityProviderInstance = new PageEntityProvider();

        public static IEntityProvider GetProviderInstance()
        {
            return _entityProviderInstance;
        }
        #region IEntityProvider Implementation

        public object GetEntityInstance(Type type, int id)
        {
            ValidateIsSupportedType(type);

            return PageEntityHandler.GetPageEntity(id);
        }

        public object GetEntityInstance(Type type, DbDataReader reader)
        {
            ValidateIsSupportedType(type);

            return ConstructPageEntity(type, reader);
        }

        #endregion

        #region Helper methods

        private void ValidateIsSupportedType(Type type)
        {
            // IsSubclassOf is false for PageEntity itself, so only derived types pass.
            if (type.IsSubclassOf(typeof(PageEntity)))
            {
                return;
            }

            throw new NotSupportedException(string.Format("The type '{0}' is not supported by this provider.", type.ToString()));
        }

        private PageEntity ConstructPageEntity(Type type, DbDataReader reader)
        {
            // Expected row layout: column 0 holds the page GUID, column 1 the id and column 3 the
            // site id. Column 2 is not read.
            Guid pageGuid = reader.GetGuid(0);
            int id = reader.GetInt32(1);
            int siteId = reader.GetInt32(3);

            // The type needs a constructor taking (int id, int siteId, Guid pageGuid) in that
            // order. Otherwise Activator throws.
            return (PageEntity)Activator.CreateInstance(type, new object[] { id, siteId, pageGuid });
        }

        #endregion
    }
}
