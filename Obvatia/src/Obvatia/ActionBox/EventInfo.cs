using UnityEngine;
using System.Collections.Generic;

namespace Obvatia.ActionBox {
	/// <summary>
	/// An event of an object and the actions it runs; key is read by the keyboard events.
	/// </summary>
	[System.Serializable]
	public class EventInfo : NamedObject {
		public EventType eventType;
		public ABoxKeyCode key;
		public List<ActionInfo> actions = new List<ActionInfo>();
		[System.NonSerialized]
		public ActionBOX actionBox;
		
		public override void RegisterChilds() {
			foreach (ActionInfo action in actions)
				action.Register(this);
		}
		
		/// <summary>
		/// Starts every action on the owning ActionBOX; an action whose int_1 is set ("MYSELF")
		/// runs on the event's own object instead of its list.
		/// </summary>
		public void Run(GameObject gameObj) {
			foreach (ActionInfo action in actions) {
				if (action.int_1 != 0)
					actionBox.StartCoroutine(action.Perform(gameObj));
				else
					actionBox.StartCoroutine(action.Perform());
			}
		}
	}
}
