using System;
using System.Collections.Generic;

using EPiServer.Core;

namespace EPiServer.Research.Wiki.Core
{
	/// <summary>
	/// WikiProfile is required to make the very much true profiles feature within EPiServer support collection types
	/// though it can't be helped. <b>Never</b> use strongly typed instances of this class directly, always use the 
	/// WikiManager class to investigate profile status.
	/// </summary>
	[Serializable()]
	public class WikiProfile
	{
		/// <summary>
		/// Upper bound for each recent list. Edit and Discussion drop the oldest entry once a list
		/// grows past this, so each list holds at most 50 items.
		/// </summary>
		public const int MaxListItems = 50;

		private List<PageReference> recentEdits;
		private List<PageReference> recentDiscussions;

		public List<PageReference> RecentEdits
		{
			get
			{
				return recentEdits;
			}
			set
			{
				recentEdits = value;
			}
		}

		public List<PageReference> RecentDiscussions
		{
			get
			{
				return recentDiscussions;
			}
			set
			{
				recentDiscussions = value;
			}
		}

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
			// Appending and then removing index 0 keeps the list oldest first. The 51st call
			// evicts the first entry. Repeats are not merged, so the same page can fill several
			// slots.
			this.RecentEdits.Add(article);
			if( RecentEdits.Count > MaxListItems )
				RecentEdits.RemoveAt(0);
		}

		public void Discussion(PageReference article)
		{
			this.RecentDiscussions.Add(article);
			if( RecentDiscussions.Count > MaxListItems )
				RecentDiscussions.RemoveAt(0);
		}


		/// <summary>
		/// Both lists start empty so Edit and Discussion can append without first creating them.
		/// </summary>
		public WikiProfile()
		{

			RecentEdits = new List<PageReference>();
			RecentDiscussions = new List<PageReference>();
		}
	}
}
