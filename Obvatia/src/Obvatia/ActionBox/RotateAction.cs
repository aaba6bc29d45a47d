/*
 * Rotates the target by Euler angles, with int_2 choosing whether to add to or set the local or
 * world angles. With bool_1, the added angles are scaled by frame time, so vector3 becomes degrees
 * per second.
 */
using UnityEngine;

namespace Obvatia.ActionBox {
	public class RotateAction: BaseAction {

		public RotateAction(ActionInfo action): base(action) {
		}
		
		public override void Execute(GameObject gameObj) {
			switch (action.int_2) {
			case 0: // relativo local
				Vector3 tempPos = (action.bool_1?new Vector3(Time.deltaTime,Time.deltaTime,Time.deltaTime):Vector3.one);
				// The multiplication is done per component; for example, vector3 (0,90,0) at 0.02
				// s adds 1.8 degrees about y.
				tempPos = new Vector3(action.vector3.x*tempPos.x,action.vector3.y*tempPos.y,action.vector3.z*tempPos.z);
				gameObj.transform.localEulerAngles += tempPos;
				break;
			case 1: // absoluto local
				gameObj.transform.localEulerAngles = action.vector3;
				break;
			case 2: // relativo world
				tempPos = (action.bool_1?new Vector3(Time.deltaTime,Time.deltaTime,Time.deltaTime):Vector3.one);
				tempPos = new Vector3(action.vector3.x*tempPos.x,action.vector3.y*tempPos.y,action.vector3.z*tempPos.z);
				gameObj.transform.eulerAngles += tempPos;
				break;
			case 3: // absoluto world
				gameObj.transform.eulerAngles = action.vector3;
				break;
			}
		}
	}
}
