/*
 * Moves the target in one of four modes chosen by int_2: translate in local or world space, or set
 * the local or world position. Execute prepares the start and end vectors for
 * BaseTransitionAction. It can reparent the target under the object named string_2, and adds the
 * position of the object named string_1 to the absolute targets.
 */
using UnityEngine;

namespace Obvatia.ActionBox {
	public class MoveAction: BaseTransitionAction {
		GameObject parentGObj;
		GameObject posRelativeGObj;
		
		public MoveAction(ActionInfo action): base(action) {
		}
		
		public override void Execute(GameObject gameObj) {
			// Reparenting happens only on the first call that finds the parent, because the found
			// object is cached.
			if (action.string_2 != string.Empty && parentGObj == null) {
				parentGObj = GameObject.Find(action.string_2);
				if (parentGObj) {
					gameObj.transform.parent = parentGObj.transform;
				}
			}
			
			if (action.string_1 != string.Empty && !posRelativeGObj) {
				posRelativeGObj = GameObject.Find(action.string_1);
			}

			finalVector3 = action.vector3;
			
			switch (action.int_2) {
			case 0: // translate
				// The translate modes start from zero, so during a timed run the eased vector3
				// grows toward action.vector3 and each frame's step is added on top of the last.
				vector3_ini = Vector3.zero;
				break;
			case 1: // local pos
				vector3_ini = gameObj.transform.localPosition;
				if (posRelativeGObj) {
					finalVector3 += posRelativeGObj.transform.localPosition;
				}
				break;
			case 2: // translate world
				vector3_ini = Vector3.zero;
				break;
			case 3: // world pos
				vector3_ini = gameObj.transform.position;
				if (posRelativeGObj) {
					finalVector3 += posRelativeGObj.transform.position;
				}
				break;
			}

			base.Execute(gameObj);
		}
		
		protected override void ExecuteOneTime(GameObject gameObj) {
			switch (action.int_2) {
			case 0: // translate
				// When bool_1 is set, vector3 is multiplied by frame time, making it units per
				// second.
				gameObj.transform.Translate(vector3*(action.bool_1?Time.deltaTime:1));
				break;
			case 1: // local pos
				gameObj.transform.localPosition = vector3;
				break;
			case 2: // translate world
				gameObj.transform.position += vector3*(action.bool_1?Time.deltaTime:1);
				break;
			case 3: // world pos
				gameObj.transform.position = vector3;
				break;
			}
		}
	}
}
