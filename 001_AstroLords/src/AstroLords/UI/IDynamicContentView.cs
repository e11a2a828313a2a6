/*
 * Content view that adds or removes items at its lower or upper end. The spawn methods return the
 * new items, the remove methods return an int, and four flags report whether each move is allowed.
 */
using System.Collections.Generic;

namespace AstroLords.UI
{
	public interface IDynamicContentView
	{
		IEnumerable<DynamicContentItem> SpawnItemsDown(int itemsCount, DynamicContentUIPanel parent);
		
		IEnumerable<DynamicContentItem> SpawnItemsUp(int itemsCount, DynamicContentUIPanel parent);
		
		int RemoveItemsDown(int itemsCount);
		
		int RemoveItemsUp(int itemsCount);
		
		bool CanSpawnDown { get; }
		
		bool CanSpawnUp { get; }

		bool CanRemoveDown { get; }
		
		bool CanRemoveUp { get; }
	}
}
