using UnityEngine;

namespace Obvatia.ActionBox {
	public class ScaleAction: BaseAction {
		
		public ScaleAction(ActionInfo action): base(action) {
		}
		
		public override void Execute(GameObject gameObj) {
			// bool_1 scales vector3 by frame time for the additive branch; the absolute branch sets
			// vector3 itself.
			Vector3 tempPos = (action.bool_1?new Vector3(Time.deltaTime,Time.deltaTime,Time.deltaTime):Vector3.one);
			tempPos = new Vector3(action.vector3.x*tempPos.x,action.vector3.y*tempPos.y,action.vector3.z*tempPos.z);
			// bool_2 adds to the current scale; otherwise the scale is replaced.
			if (action.bool_2) {
				gameObj.transform.localScale += tempPos;
			} else {
				gameObj.transform.localScale = action.vector3;
			}
		}
	}
}
