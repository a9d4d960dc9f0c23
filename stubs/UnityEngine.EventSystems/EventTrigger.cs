// Stand-in for Unity's UnityEngine.EventSystems: EventTrigger (its entries, in the Unity 4 `delegates` list),
// EventTriggerType and BaseEventData. No event system casts rays here: the mouse messages the host sends for a
// click on the object (OnMouseEnter/Down/Up/UpAsButton, and OnMouseExit when the mouse moves on to another) fire
// the trigger's entries of the matching pointer event, as the event system would for a pointer on it.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

	public class BaseEventData { }

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> delegates = new List<Entry>();

		// Calls every entry for that event, as the event system does when the pointer acts on this object.
		public void Fire(EventTriggerType id, BaseEventData data)
		{
			if (delegates == null || !isActiveAndEnabled) return;
			foreach (var e in delegates.ToArray())
				if (e != null && e.eventID == id && e.callback != null) e.callback.Invoke(data);
		}
		BaseEventData Data() { return new BaseEventData(); }
		void OnMouseEnter() { Fire(EventTriggerType.PointerEnter, Data()); }
		void OnMouseExit() { Fire(EventTriggerType.PointerExit, Data()); }
		void OnMouseDown() { Fire(EventTriggerType.PointerDown, Data()); }
		void OnMouseUp() { Fire(EventTriggerType.PointerUp, Data()); }
		void OnMouseUpAsButton() { Fire(EventTriggerType.PointerClick, Data()); }
	}
}
