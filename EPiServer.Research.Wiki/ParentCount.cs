namespace EPiServer.Research.Wiki
{
	/// <summary>
	/// A pair of a parent and a count, as MostDiscussed groups the discussion posts by their page.
	/// </summary>
	public class ParentCount<T1, T2>
	{
		public ParentCount(T1 parent, T2 count)
		{
			Parent = parent;
			Count = count;
		}

		public T1 Parent { get; private set; }
		public T2 Count { get; private set; }
	}
}
