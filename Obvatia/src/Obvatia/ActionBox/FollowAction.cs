/*
 * Moves the target part of the way toward the object named string_1 on each call, so repeated
 * calls every frame ease it in; the tracked object is cached once found.
 */
using UnityEngine;

namespace Obvatia.ActionBox {
	public class FollowAction: BaseAction {
		GameObject trackedGameObj;
		
		public FollowAction(ActionInfo action): base(action) {
		}
		
		public override void Execute(GameObject gameObj) {
			if (!trackedGameObj)
				trackedGameObj = GameObject.Find(action.string_1);

			if (trackedGameObj) {
				if (action.bool_1) {
					// The fraction is float_1 times the frame time, smoothed when bool_1 is set.
					// For example, 5 at 0.02 s covers 10% of the remaining gap; Lerp clamps at 1,
					// so large values snap.
					gameObj.transform.position = Vector3.Lerp(gameObj.transform.position, trackedGameObj.transform.position, action.float_1*Time.smoothDeltaTime);
				} else {
					gameObj.transform.position = Vector3.Lerp(gameObj.transform.position, trackedGameObj.transform.position, action.float_1*Time.deltaTime);
				}
			}
		}
	}
}
