using System.Collections.Generic;

namespace Obvatia.ActionBox {
	/// <summary>
	/// The events of one type linked into an EventBOX.
	/// </summary>
	[System.Serializable]
	public class EventListInfo {
		public List<EventInfo> events = new List<EventInfo>();
	}
}
