/*
 * Drives either an Animator or a legacy Animation clip on the target, chosen by bool_1. For an
 * Animator, wrapMode chooses which call is made: play a state, or set a bool, integer or float
 * parameter named string_1. Execute caches the Animator and records the parameter's current value
 * as the starting point. BaseTransitionAction then calls ExecuteOneTime once, or on every frame
 * with int_2 and float_1 interpolated.
 */
using UnityEngine;
using Obvatia.ActionBox;

namespace Obvatia.ActionBox {
	public class AnimateAction: BaseTransitionAction {
		Animator animator;	// Em caso de usar Animator
		
		public AnimateAction(ActionInfo action): base(action) {
		}

		public override void Execute(GameObject gameObj) {
			if (!animator)
				animator = gameObj.GetComponent<Animator>();
				
			// Only integer (PingPong) and float (ClampForever) parameters get a start value read;
			// the other modes keep whatever int_2_ini and float_1_ini already hold.
			if (animator) {
				switch (action.wrapMode) {
				case WrapMode.PingPong:
					int_2_ini = animator.GetInteger(action.string_1);
					break;
				case WrapMode.ClampForever:
					float_1_ini = animator.GetFloat(action.string_1);
					break;
				}
			}
			base.Execute(gameObj);
		}
		
		protected override void ExecuteOneTime(GameObject gameObj) {
			if (action.bool_1) {
				if (animator) {
					switch (action.wrapMode) {
					case WrapMode.Default:
						animator.Play(action.string_1);
						break;
					case WrapMode.Once:
						// The interpolated integer becomes the bool, so any nonzero value sets it
						// true.
						animator.SetBool(action.string_1, (int_2 != 0));
						break;
					case WrapMode.PingPong:
						animator.SetInteger(action.string_1, int_2);
						break;
					case WrapMode.ClampForever:
						animator.SetFloat(action.string_1, float_1);
						break;
					}
				}
			} else {
				// On the legacy path, the Animation component and the clip are added the first
				// time, with playAutomatically off.
				if (gameObj.GetComponent<Animation>() == null)
					gameObj.AddComponent<Animation>();
					
				if (gameObj.GetComponent<Animation>().GetClip(action.animation.name) == null) {
					gameObj.GetComponent<Animation>().AddClip(action.animation, action.animation.name);
					gameObj.GetComponent<Animation>().playAutomatically = false;
				}
				
				if (gameObj.GetComponent<Animation>() != null && gameObj.GetComponent<Animation>().GetClip(action.animation.name) != null) {
					if (!action.bool_2) {
						// Only the first step of an eased run rewinds, so the clip can advance.
						if (action.string_3 == string.Empty && (action.duration == 0 || Time.time == iniTime)) {
							// A negative speed starts the clip from its end, so reverse playback
							// begins on the last frame; for example, float_1 = -1 sets time to the
							// clip length.
							if (float_1 < 0) {
								gameObj.GetComponent<Animation>()[action.animation.name].time = gameObj.GetComponent<Animation>()[action.animation.name].length;
							} else {
								gameObj.GetComponent<Animation>()[action.animation.name].time = 0;
							}
						}
						// float_1 serves as the playback speed, so a timed transition eases the
						// speed over the duration.
						gameObj.GetComponent<Animation>()[action.animation.name].speed = float_1;
						if (action.wrapMode != WrapMode.Default)
							gameObj.GetComponent<Animation>().wrapMode = action.wrapMode;

						gameObj.GetComponent<Animation>().Play(action.animation.name);
					} else {
						// When bool_2 is set, the clip is stopped instead of played.
						gameObj.GetComponent<Animation>().Stop(action.animation.name);
					}
				}
			}
		}
	}
}
