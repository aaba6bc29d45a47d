/*
 * Applies an action either at once or spread over action.duration seconds. With zero duration, the
 * targets are copied and ExecuteOneTime runs once. Otherwise a coroutine on the parent event's
 * ActionBOX eases int_2, float_1 and vector3 from their _ini values toward the targets on each
 * frame. Subclasses must set the _ini values and finalVector3 before calling Execute.
 */
using UnityEngine;
using System.Collections;

namespace Obvatia.ActionBox {
	public abstract class BaseTransitionAction: BaseAction {
		protected GameObject gameObj;
		protected float iniTime;
		protected int int_2_ini;
		protected float float_1_ini;
		protected Vector3 vector3_ini;
		
		protected int int_2;
		protected float float_1;
		protected Vector3 vector3;
		protected Vector3 finalVector3;
		
		protected abstract void ExecuteOneTime(GameObject gameObj);
		
		public BaseTransitionAction(ActionInfo action): base(action) {
		}
		
		public override void Execute(GameObject gameObj) {
			this.gameObj = gameObj;
			if (action.duration == 0) {
				int_2 = action.int_2;
				float_1 = action.float_1;
				vector3 = finalVector3;
				ExecuteOneTime(gameObj);
			} else {
				// action.parent must be an EventInfo whose actionBox has been set, or the
				// coroutine cannot start.
				iniTime = Time.time;
				((EventInfo)action.parent).actionBox.StartCoroutine(ExecuteForAPeriod());
			}
		}
		
		IEnumerator ExecuteForAPeriod() {
			while (Time.time < iniTime+action.duration) {
				float valorAnim = action.animCurve.Evaluate((Time.time-iniTime)/action.duration);
				// The curve value scales the difference and the int cast truncates; for example,
				// start 0, target 10 and curve 0.55 give 5.
				int_2 = int_2_ini + (int)((action.int_2-int_2_ini)*valorAnim);
				float_1 = float_1_ini + (action.float_1-float_1_ini)*valorAnim;
				vector3 = vector3_ini + (finalVector3-vector3_ini)*valorAnim;
				ExecuteOneTime(gameObj);
				yield return null;
			}
			// The targets are applied once more after the loop, because the last sample inside the
			// loop comes before the duration ends and can fall short of them.
			int_2 = action.int_2;
			float_1 = action.float_1;
			vector3 = finalVector3;
			ExecuteOneTime(gameObj);
		}
	}
}
