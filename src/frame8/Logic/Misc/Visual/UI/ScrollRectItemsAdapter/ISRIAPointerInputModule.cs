/*
 * Exposes an input module's current pointer event data as a dictionary keyed by int.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
	public interface ISRIAPointerInputModule
	{
		Dictionary<int, PointerEventData> GetPointerEventData();
	}
}
