/*
 * Holds a LazyList data set and offers a Refresh operation.
 */
namespace frame8.ScrollRectItemsAdapter.Util
{
	public interface ILazyListSimpleDataManager<TItem>
	{
		void Refresh();
		frame8.ScrollRectItemsAdapter.Util.LazyList<TItem> Data { get; }
	}
}
