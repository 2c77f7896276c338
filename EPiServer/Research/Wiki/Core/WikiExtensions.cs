/*
 * Extension method that returns the wiki root page for any page, found through WikiManager from
 * that page's link.
 */
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Core
{
    public static class WikiExtensions
    {
        public static PageData GetWikiRoot(this PageData pd)
        {
            return WikiManager.Instance.GetWikiRoot(pd.PageLink);
        }
    }
}
