using EPiServer.Common.Visits;

namespace EPiServer.Templates.RelatePlus.Templates.WikiX.Core.EntityBase
{
    /// <summary>
    /// Visit counts of page entities.
    /// </summary>
    public static class PageEntityVisits
    {
        /// <summary>
        /// Gets how many visits have been added for the entity.
        /// </summary>
        public static int GetNumVisits(this global::EPiServer.Templates.RelatePlus.Templates.PageEntity.PageEntity entity)
        {
            return VisitHandler.GetNumberOfVisits(entity);
        }
    }
}
