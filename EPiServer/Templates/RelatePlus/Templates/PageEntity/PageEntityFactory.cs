/*
 * Loads and stores page entities through named stored procedures, turning each result row into a
 * typed entity object. Lookups by ID or GUID read at most one row and return null when nothing
 * matches, while the list queries collect every row. Add, update and remove each run their stored
 * procedure and the matching base-class entity call inside one RunInTransaction delegate.
 * ConstructPageEntity picks the concrete type from the row's third column before handing the
 * reader to the entity provider.
 */
using System;
using System.Data;
using System.Data.Common;

using EPiServer.Core;
using EPiServer.BaseLibrary;
using EPiServer.Web;
using EPiServer.Common.Data;


namespace EPiServer.Templates.RelatePlus.Templates.PageEntity
{
    public enum PageEntityTypes : int
    {
        Undefined = 0, 
        WikiArticle = 1,
    }
    public class PageEntityFactory : FrameworkFactoryBase
    {
        public static PageEntity GetPageEntity(PageReference pageref)
        {
            // Resolves the page reference to its permanent-link GUID, then reuses the GUID lookup.
            Guid guid = PermanentLinkUtility.FindGuid(pageref);
            return GetPageEntity(guid);
        }

        public static PageEntity GetPageEntity(int ID)
        {
            PageEntity entity = null;
            using (DbDataReader reader = DatabaseHandler.GetReader("spGetPageEntityByID", ID))
            {
                // Only the first row is used; any further rows are ignored.
                if (reader.Read())
                {
                    entity = ConstructPageEntity(reader);
                }
            }

            return entity;
        }

        public static PageEntity GetPageEntity(Guid guid)
        {
            PageEntity entity = null;

            using (DbDataReader reader = DatabaseHandler.GetReader("spGetPageEntityByPageGUID", guid))
            {
                if (reader.Read())
                {
                    entity = ConstructPageEntity(reader);
                }
            }
            return entity;
        }



        /// <summary>
        /// Returns an empty collection when the procedure yields no rows.
        /// </summary>
        internal static PageEntityCollection GetPageEntities() 
        {
            PageEntityCollection PageEntities = new PageEntityCollection();

            using (DbDataReader reader = DatabaseHandler.GetReader("spGetPageEntities"))
            {
                while (reader.Read()) 
                {
                    PageEntities.Add(ConstructPageEntity(reader));
                }
            }
            return PageEntities;

        }
        internal static PageEntityCollection GetPageEntitiesByType(PageEntityTypes entityType)
        {
            PageEntityCollection PageEntities = new PageEntityCollection();


            // Sends the enum as its int, so WikiArticle passes 1 and Undefined passes 0, to the
            // same procedure GetPageEntities calls without a filter.
            using (DbDataReader reader = DatabaseHandler.GetReader("spGetPageEntities", (int)entityType))
            {
                while (reader.Read())
                    PageEntities.Add(ConstructPageEntity(reader));

            }
            return PageEntities;

        }

        internal static PageEntity AddPageEntity(PageEntity tpr)
        {
            int newId = -1;
            
            DatabaseHandler.RunInTransaction(delegate 
                {
                    // The insert's scalar result is converted to int and taken as the new entity's
                    // ID, then passed with the entity to UpdateEntity.
                    newId = Convert.ToInt32(DatabaseHandler.GetScalar("spAddPageEntity",tpr.PageGUID,(int) tpr.EntityType,tpr.SiteID)); 
                    UpdateEntity(tpr, newId);
                }
            );
            // Re-reads the stored entity by its new ID through PageEntityHandler instead of
            // returning the argument.
            return PageEntityHandler.GetPageEntity(newId);
        }

        internal static void UpdatePageEntity(PageEntity tpr)
        {
            DatabaseHandler.RunInTransaction(delegate
                {

                    // The scalar result of the update is discarded.
                    DatabaseHandler.GetScalar("spUpdatePageEntity", tpr.ID,(int) tpr.EntityType, tpr.SiteID);
                    UpdateEntity(tpr);         
                }
    );
        }

        internal static void RemovePageEntity(PageEntity pageEntity)
        {
            DatabaseHandler.RunInTransaction(delegate
                {
                    DatabaseHandler.ExecuteNonQuery("spRemovePageEntity", pageEntity.ID);            
                    RemoveEntity(pageEntity);       
                }); 
        }



        public static PageEntity ConstructPageEntity(DbDataReader reader)
        {
            // Column index 2 holds the type code; a stored 1, for example, becomes
            // PageEntityTypes.WikiArticle, which PageEntityUtils maps to a concrete type.
            PageEntityTypes entityType = (PageEntityTypes)reader.GetInt32(2);
            Type type = PageEntityUtils.GetPageEntityType(entityType);
   
            // The provider registered for PageEntity builds the instance of that type from the
            // reader's current row.
            return (PageEntity)EntityProviderHandler.GetEntityProvider(typeof(PageEntity)).GetEntityInstance(type, reader);
        }

    }
}
