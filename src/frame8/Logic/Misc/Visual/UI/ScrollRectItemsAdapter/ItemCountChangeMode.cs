namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
	/// <summary>
	/// Tells the adapter how the item count changed, so it can do a partial update rather than a
	/// full rebuild.
	/// </summary>
	public enum ItemCountChangeMode
	{
		/// <summary>
		/// Indicates that the whole list must be reset and recalculated; use this when you need to refresh the whole listView
		/// </summary>
		RESET,
		/// <summary>
		/// Indicates that items are being inserted into the list
		/// </summary>
		INSERT,
		/// <summary>
		/// Indicates that items are being removed from the list
		/// </summary>
		REMOVE
	}
}
