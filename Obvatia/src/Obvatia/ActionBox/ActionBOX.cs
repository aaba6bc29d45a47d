/*
 * Wires configured events into EventBOX components at Start and takes them out again on destroy.
 * Each entry in game_objects names a target object and its events. RegEventControllers adds an
 * EventBOX to the target if it has none, then files each event into one list per event type, using
 * the event type's integer value as the slot index. Entries without a target object are passed to
 * NamedObject.Unregister by their id instead. GetEvent scans every entry's events in array order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Obvatia.ActionBox {
	[ExecuteInEditMode]
	[AddComponentMenu("Obvatia Studios/Action BOX")]
	public class ActionBOX : MobileSupportBehaviour {
		public GameObjectInfo[] game_objects;
		
		public ActionBOX() {
		}
		
		/// <summary>
		/// Returns the first event whose id matches, searching entries and then their events in
		/// order, or null when none matches.
		/// </summary>
		public EventInfo GetEvent(int id) {
			foreach (GameObjectInfo gob in game_objects) {
				foreach (EventInfo evento in gob.events) {
					if (evento.id == id)
						return evento;
				}
			}
			return null;
		}
		
		protected override void Awake() {
			base.Awake();
		}
		
		void Start() {
			RegEventControllers();
		}
		
		void OnDestroy() {
			UnregEventControllers();
		}
		
		public void RegEventControllers() {
			if (game_objects != null) {
				for (int i = 0; i < game_objects.Length; i++) {
					// Every entry gets a back-reference to this box, including entries that have
					// no target object.
					game_objects[i].actionBox = this;
					if (game_objects[i].gameObject) {
						game_objects[i].Register(null);
						EventBOX ctrl = game_objects[i].gameObject.GetComponent<EventBOX>();
						if (!ctrl)
							ctrl = game_objects[i].gameObject.AddComponent<EventBOX>();
						
						// An array of the wrong length is replaced, which drops any lists it held,
						// so every eventType value must be below EventBOX.eventListLength.
						if (ctrl.eventLists == null || ctrl.eventLists.Length != EventBOX.eventListLength) {
							ctrl.eventLists = new EventListInfo[EventBOX.eventListLength];
						}
						
						for (int j = 0; j < game_objects[i].events.Count; j++) {
							EventInfo ev = game_objects[i].events[j];
							if (ctrl.eventLists[(int)ev.eventType] == null)
								ctrl.eventLists[(int)ev.eventType] = new EventListInfo();
							
							ev.Register(game_objects[i]);
							// An event that is already in its list is written back at its own
							// index instead of being added again, so repeated registration keeps
							// one entry per event.
							if (!ctrl.eventLists[(int)ev.eventType].events.Contains(ev)) {
								// The coroutine of a timed transition is started on this
								// actionBox, so it must be set before any of the event's actions
								// run.
								ev.actionBox = this;
								ctrl.eventLists[(int)ev.eventType].events.Add(ev);
							}
							else {
								ctrl.eventLists[(int)ev.eventType].events[ctrl.eventLists[(int)ev.eventType].events.IndexOf(ev)] = ev;
							}
						}
					} else {
						NamedObject.Unregister(NamedObjectType.GameObject, game_objects[i].id);
					}
				}
			}
		}
		
		void UnregEventControllers() {
			if (game_objects != null) {
				for (int i = 0; i < game_objects.Length; i++) {
					if (game_objects[i].gameObject) {
						EventBOX ctrl = game_objects[i].gameObject.GetComponent<EventBOX>();
						if (ctrl) {
							foreach (EventInfo evento in game_objects[i].events) {
								// A null slot for the event type is skipped, so events that were
								// never registered there are ignored.
								if (ctrl.eventLists[(int)evento.eventType] != null)
									if (ctrl.eventLists[(int)evento.eventType].events.Contains(evento))
										ctrl.eventLists[(int)evento.eventType].events.Remove(evento);
							}
							
							ctrl.CheckActionBoxLinks();
						}
					}
				}
			}
		}
	}
}
