using UnityEngine;
using System.Collections.Generic;

namespace Obvatia.ActionBox {
	/// <summary>
	/// One object of an ActionBOX with the events that fire on it.
	/// </summary>
	[System.Serializable]
	public class GameObjectInfo : NamedObject {
		public GameObject gameObject;
		public List<EventInfo> events = new List<EventInfo>();
		[System.NonSerialized]
		public ActionBOX actionBox;
		
		public override void RegisterChilds() {
			foreach (EventInfo evento in events)
				evento.Register(this);
		}
	}
}
