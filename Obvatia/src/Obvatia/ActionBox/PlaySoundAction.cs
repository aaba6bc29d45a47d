/*
 * Plays audioClip once at the world point vector3; the object passed in is not used.
 */
using UnityEngine;

namespace Obvatia.ActionBox {
	public class PlaySoundAction: BaseAction {
		
		public PlaySoundAction(ActionInfo action): base(action) {
		}

		public override void Execute(GameObject gameObj) {
			AudioSource.PlayClipAtPoint(action.audioClip, action.vector3);
		}
	}
}
