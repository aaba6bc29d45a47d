/*
 * Turns the target so its forward axis points at the object named string_1. That object is cached
 * once found, and the call does nothing while no such object exists.
 */
using UnityEngine;

namespace Obvatia.ActionBox {
	public class LookAtAction: BaseAction {
		GameObject posRelativeGObj;
		
		public LookAtAction(ActionInfo action): base(action) {
		}

		public override void Execute(GameObject gameObj) {
			if (!posRelativeGObj) {
				posRelativeGObj = GameObject.Find(action.string_1);
			}
			if (posRelativeGObj) {
				gameObj.transform.LookAt(posRelativeGObj.transform);
			}
		}
	}
}
