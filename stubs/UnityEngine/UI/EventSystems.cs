// Stand-in for UnityEngine.EventSystems: the current EventSystem with the selected object (the host selects the
// button it presses), EventTrigger entries the host raises for drags and taps, and the event data they carry.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
	}

	public enum EventTriggerType { PointerClick, Drag, BeginDrag, EndDrag }

	public class EventTrigger : MonoBehaviour
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();

		/// <summary>Host: raises the entries of one kind, as a pointer over this object would.</summary>
		public void Raise(EventTriggerType kind, BaseEventData data)
		{
			foreach (var e in triggers.ToArray())
				if (e.eventID == kind) e.callback.Invoke(data);
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
	}
}
