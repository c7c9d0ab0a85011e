/*
 * Forwards pointer down, pointer up and drag events on this object to UnityEvent callbacks set up
 * in the inspector. Each Entry pairs one event type with one callback, and every handler passes
 * its event to Execute with the matching type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;


  public class IRDSUITouchSectorEventHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<PointerEventData> { }

		[Serializable]
		public class Entry
		{
			/// <summary>
			/// Only Drag, PointerDown and PointerUp are ever dispatched, so an entry left at
			/// PointerClick is never invoked.
			/// </summary>
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> delegates;
	
		protected IRDSUITouchSectorEventHandler() { }
	
		private void Execute(EventTriggerType id, PointerEventData eventData)
		{
			if (delegates != null)
			{
				// Several entries may share a type; each one fires in list order.
				for (int i = 0, imax = delegates.Count; i < imax; ++i)
				{
					var ent = delegates[i];
					if (ent.eventID == id && ent.callback != null)
						ent.callback.Invoke(eventData);
				}
			}
		}
	
	public virtual void OnDrag (PointerEventData eventData)
	{
		Execute(EventTriggerType.Drag, eventData);
	}

	public virtual void OnPointerDown (PointerEventData eventData)
	{
		Execute(EventTriggerType.PointerDown, eventData);
	}

	public virtual void OnPointerUp (PointerEventData eventData)
	{
		Execute(EventTriggerType.PointerUp, eventData);
	}
}
