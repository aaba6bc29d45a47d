using UnityEngine;

namespace Obvatia {
	/// <summary>
	/// Base of the Obvatia components.
	/// </summary>
	public class MobileSupportBehaviour : MonoBehaviour {
		protected virtual void Awake() {
		}
	}
}
