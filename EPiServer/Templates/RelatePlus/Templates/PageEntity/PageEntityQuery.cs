/*
 * Builds queries for PageEntity objects with integer criteria on page type and site ID, which
 * QueryBase stores under the names "Type" and "SiteID".
 */
using System;
using EPiServer.Common.Queries;

namespace EPiServer.Templates.RelatePlus.Templates.PageEntity
{
    public class PageEntityQuery : QueryBase
    {
        public PageEntityQuery()
            : base(typeof(PageEntity))
        {
        }

        public IntegerCriterion PageType
        {
            // PageType reads and writes the criterion named "Type", not "PageType".
            get { return GetCriterion<IntegerCriterion>("Type"); }
            set { SetCriterion<IntegerCriterion>("Type", value); }
        }

        public IntegerCriterion SiteID
        {
            get { return GetCriterion<IntegerCriterion>("SiteID"); }
            set { SetCriterion<IntegerCriterion>("SiteID", value); }
        }
    }

}
