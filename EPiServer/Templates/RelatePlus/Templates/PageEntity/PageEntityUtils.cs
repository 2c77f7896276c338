/*
 * Maps an entity-type enum value or a wiki page to the page-entity class used for it.
 */
using System;
using EPiServer.Core;
using EPiServer.Templates.RelatePlus.Templates.WikiX.Core.EntityBase;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity
{
    public class PageEntityUtils
    {
        public static Type GetPageEntityType(PageEntityTypes pageEntityTypes)
        {
            // Undefined maps to null and WikiArticle maps to WikiArticlePageEntity. Any other
            // value throws ArgumentOutOfRangeException.
            switch (pageEntityTypes)
            {
                case PageEntityTypes.Undefined:
                    return null;

                case PageEntityTypes.WikiArticle:
                    return typeof (WikiArticlePageEntity);

                default:
                    throw new ArgumentOutOfRangeException("pageEntityTypes");
            }
        }

        public static Type GetPageEntityType(PageData CurrentPage)
        {
            
                // Only the "[Wiki] Article" and "[Wiki] Root" page types have an entity type.
                // Every other page type gives null.
                if (CurrentPage.PageTypeName == "[Wiki] Article" || CurrentPage.PageTypeName == "[Wiki] Root")
                {
                    return typeof (WikiArticlePageEntity);
                }
                
                else
                return null;
        }
    }
}
