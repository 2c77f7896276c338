/*
 * Orders pages by how many discussions WikiManager returns for each, so the most discussed pages
 * come first.
 */
using System.Collections.Generic;
using EPiServer.Core;
using System;
using System.Linq;
using EPiServer.Research.Wiki.Core;

namespace EPiServer.Research.Wiki
{
	public class PageDataSorter : IComparer<PageData>
	{
		public PageDataSorter()
		{			
		}

		int IComparer<PageData>.Compare(PageData x, PageData y)
		{
			// A null on either side counts as equal.
			if(x == null || y == null) return 0;
			PageDataCollection discussionX = WikiManager.Instance.GetDiscussions(x.PageLink, 100, 0);
			PageDataCollection discussionY = WikiManager.Instance.GetDiscussions(y.PageLink, 100, 0);
            if (discussionX.Count == discussionY.Count)
                return 0;
            // A page with fewer discussions sorts after the other. For example, 3 against 7
            // returns 1, which places x after y.
            return discussionX.Count < discussionY.Count ? 1 : -1;
		}
	}
}
