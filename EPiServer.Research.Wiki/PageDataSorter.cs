/*
 * Comparer that orders pages by how many discussions each has, most first; the counts come from
 * WikiManager.GetDiscussions called with 100 and 0.
 */
using System;
using System.Collections.Generic;
using EPiServer.Core;

namespace EPiServer.Research.Wiki
{
	public class PageDataSorter : IComparer<PageData>
	{
		public PageDataSorter() {}
		#region IComparer<PageData> Members

		int IComparer<PageData>.Compare(PageData x, PageData y)
		{
			if (x == null || y == null)
				return 0;
			PageDataCollection discussChildren1 = WikiManager.Instance.GetDiscussions(x.PageLink, 100, 0);
			PageDataCollection discussChildren2 = WikiManager.Instance.GetDiscussions(y.PageLink, 100, 0);
			if (discussChildren1.Count == discussChildren2.Count)
				return 0;

			// Returns 1 when x has fewer discussions, so x sorts after y; a null page compares
			// equal to anything.
			return discussChildren1.Count < discussChildren2.Count ? 1 : -1;
		}
		#endregion
	}
}
