/*
 * Keeps a serializable per-user record of recently edited and recently discussed articles. Each
 * list is capped at MaxListItems by dropping the oldest entry once a new one pushes it over the
 * limit.
 */
using System;
using System.Collections.Generic;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Core
{
    [Serializable]
    public class WikiProfile 
    {
        public const int MaxListItems = 50;

        public List<PageReference> RecentEdits { get; set; }
        public List<PageReference> RecentDiscussions { get; set; }

        public List<PageReference> MostEdited()
        {
            return null;
        }

        public List<PageReference> MostDiscussed()
        {
            return null;
        }

        public void Edit(PageReference article)
        {
            // New entries go at the end, so index 0 is the oldest. The 51st add removes the first
            // entry. The same article can appear more than once.
            RecentEdits.Add(article);
            if (RecentEdits.Count > MaxListItems)
                RecentEdits.RemoveAt(0);
        }

        public void Discussion(PageReference article)
        {
            // This follows the same cap-and-drop-oldest rule as Edit.
            RecentDiscussions.Add(article);
            if (RecentDiscussions.Count > MaxListItems)
                RecentDiscussions.RemoveAt(0);
        }

        public WikiProfile()
        {
            RecentEdits = new List<PageReference>();
            RecentDiscussions = new List<PageReference>();
        }
    }
}
