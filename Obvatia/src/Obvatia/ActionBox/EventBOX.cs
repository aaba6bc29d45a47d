using UnityEngine;
using System;

namespace Obvatia.ActionBox {
	/// <summary>
	/// Added by ActionBOX to each object it lists: turns the engine's messages into the events
	/// linked here, one slot per EventType.
	/// </summary>
	public class EventBOX : MonoBehaviour {
		public static int eventListLength = 17;
		public EventListInfo[] eventLists;
		
		bool animationWasPlaying;
		
		/// <summary>
		/// Removes this component once no ActionBOX has an event linked here.
		/// </summary>
		public void CheckActionBoxLinks() {
			if (eventLists != null) {
				foreach (EventListInfo list in eventLists) {
					if (list != null && list.events.Count > 0)
						return;
				}
			}
			Destroy(this);
		}
		
		void Fire(EventType type) {
			if (eventLists == null || eventLists[(int)type] == null)
				return;
			foreach (EventInfo evento in eventLists[(int)type].events.ToArray())
				evento.Run(gameObject);
		}
		
		/// <summary>
		/// Runs the keyboard events of one type whose key the check reports, the key matched to
		/// the engine's KeyCode by name.
		/// </summary>
		void FireKeys(EventType type, Func<KeyCode, bool> check) {
			if (eventLists == null || eventLists[(int)type] == null)
				return;
			foreach (EventInfo evento in eventLists[(int)type].events.ToArray()) {
				if (check((KeyCode)Enum.Parse(typeof(KeyCode), evento.key.ToString())))
					evento.Run(gameObject);
			}
		}
		
		void OnTriggerEnter(Collider other) { Fire(EventType.On_enter); }
		void OnTriggerExit(Collider other) { Fire(EventType.On_exit); }
		void OnTriggerStay(Collider other) { Fire(EventType.On_stay); }
		void OnMouseDown() { Fire(EventType.Mouse_down); }
		void OnMouseExit() { Fire(EventType.Mouse_exit); }
		void OnMouseUp() { Fire(EventType.Mouse_up); }
		void OnMouseOver() { Fire(EventType.Mouse_over); }
		void OnMouseEnter() { Fire(EventType.Mouse_enter); }
		void Start() { Fire(EventType.On_start); }
		void OnEnable() { Fire(EventType.On_enable); }
		void OnDisable() { Fire(EventType.On_disable); }
		void OnDestroy() { Fire(EventType.On_destroy); }
		
		void Update() {
			Fire(EventType.On_update);
			FireKeys(EventType.Key_down, Input.GetKeyDown);
			FireKeys(EventType.Key_up, Input.GetKeyUp);
			FireKeys(EventType.Key_pressing, Input.GetKey);
			
			// Animation stop: the object's Animation was playing and no longer is.
			Animation anim = GetComponent<Animation>();
			bool playing = anim && anim.isPlaying;
			if (animationWasPlaying && !playing)
				Fire(EventType.On_anim_stop);
			animationWasPlaying = playing;
		}
	}
}
