/*
 * Spawns a copy of the target object and places it. It can parent the copy under the object named
 * string_2, move it to the position and rotation of the object named string_1, and then offset it
 * by vector3 in local (bool_1) or world space. Both objects found by name are cached after the
 * first successful lookup.
 */
using UnityEngine;
using System;

namespace Obvatia.ActionBox {
	public class CreateAction: BaseAction {
		GameObject parentGObj;
		GameObject posRelativeGObj;
		
		public CreateAction(ActionInfo action): base(action) {
		}
		
		public override void Execute(GameObject gameObj) {
			GameObject objeto = (GameObject) UnityEngine.Object.Instantiate(gameObj);

			if (action.string_2 != string.Empty) {
				if (parentGObj == null) {
					parentGObj = GameObject.Find(action.string_2);
				}
				if (parentGObj) {
					objeto.transform.parent = parentGObj.transform;
				}
			}
			if (action.string_1 != string.Empty) {
				if (!posRelativeGObj) {
					posRelativeGObj = GameObject.Find(action.string_1);
				}
				if (posRelativeGObj) {
					objeto.transform.position = posRelativeGObj.transform.position;
					objeto.transform.rotation = posRelativeGObj.transform.rotation;
				} else {
					// With no reference object, the copy starts at its parent's origin, or at the
					// world origin when it has no parent, before the offset is applied.
					objeto.transform.localPosition = Vector3.zero;
				}
			} else {
				objeto.transform.localPosition = Vector3.zero;
			}
			if (action.bool_1) {
				objeto.transform.localPosition += action.vector3;
			} else {
				objeto.transform.position += action.vector3;
			}
		}
	}
}
