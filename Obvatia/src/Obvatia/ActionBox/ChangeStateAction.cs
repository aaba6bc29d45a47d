/*
 * Enables or disables something on the target: the Activate action type means enable, any other
 * type means disable. When bool_1 is set, the work goes to action.PerformRecursively. Otherwise
 * componentType picks the GameObject itself, a component found by the type name in string_2, or a
 * built-in component chosen by unityComponent. A missing named component logs a message; a missing
 * built-in component is skipped without one.
 */
using UnityEngine;

namespace Obvatia.ActionBox {
	public class ChangeStateAction: BaseAction {
		
		public ChangeStateAction(ActionInfo action): base(action) {
		}
		
		public override void Execute(GameObject gameObj) {
			bool bVal;
			if (action.actionType == ActionType.Activate)
				bVal = true;
			else
				bVal = false;
			
			if (action.bool_1) {
				action.PerformRecursively(gameObj);
			} else {
				switch (action.componentType) {
				case ComponentType.GameObject:
					gameObj.SetActive(bVal);
					break;
				case ComponentType.ScriptComponent:
				case ComponentType.CustomComponent:
					// string_2 is looked up as a component type name on this object only.
					Behaviour sComp = (Behaviour)gameObj.GetComponent(action.string_2);
					if (sComp != null) {
						sComp.enabled = bVal;
					} else {
						Debug.Log("Component " + action.string_2 + " not found in " + gameObj.name);
					}
					break;
				case ComponentType.UnityComponent:
					switch (action.unityComponent) {
					// Built-in kinds that have no case here, such as HingeJoint or ParticleSystem,
					// are left unchanged.
					case UnityComponentType.Animation:	// "ANIMATION": 
						if (gameObj.GetComponent<Animation>())
							gameObj.GetComponent<Animation>().enabled = bVal;
						break;
					case UnityComponentType.AudioSource:	// "AUDIO_SOURCE": 
						if (gameObj.GetComponent<AudioSource>())
							gameObj.GetComponent<AudioSource>().enabled = bVal;
						break;
					case UnityComponentType.Camera:		// "CAMERA": 
						if (gameObj.GetComponent<Camera>())
							gameObj.GetComponent<Camera>().enabled = bVal;
						break;
					case UnityComponentType.Collider:		// "COLLIDER": 
						// A 3D collider is checked first; a 2D collider is used only when the
						// object has no 3D collider.
						if (gameObj.GetComponent<Collider>())
							gameObj.GetComponent<Collider>().enabled = bVal;
						else if (gameObj.GetComponent<Collider2D>())
							gameObj.GetComponent<Collider2D>().enabled = bVal;
						break;
					case UnityComponentType.ConstantForce:	// "CONSTANT_FORCE": 
						if (gameObj.GetComponent<ConstantForce>())
							gameObj.GetComponent<ConstantForce>().enabled = bVal;
						break;
					case UnityComponentType.GuiText:		// "GUI_TEXT": 
						if (gameObj.GetComponent<GUIText>())
							gameObj.GetComponent<GUIText>().enabled = bVal;
						break;
					case UnityComponentType.GuiTexture:		// "GUI_TEXTURE": 
						if (gameObj.GetComponent<GUITexture>())
							gameObj.GetComponent<GUITexture>().enabled = bVal;
						break;
					case UnityComponentType.Light:		// "LIGHT": 
						if (gameObj.GetComponent<Light>())
							gameObj.GetComponent<Light>().enabled = bVal;
						break;
					case UnityComponentType.ParticleEmitter:	// "PARTICLE_EMITTER": 
						if (gameObj.GetComponent<ParticleEmitter>())
							gameObj.GetComponent<ParticleEmitter>().enabled = bVal;
						break;
					case UnityComponentType.Renderer:		// "RENDERER": 
						if (gameObj.GetComponent<Renderer>())
							gameObj.GetComponent<Renderer>().enabled = bVal;
						break;
					case UnityComponentType.NetworkView:
						if (gameObj.GetComponent<NetworkView>())
							gameObj.GetComponent<NetworkView>().enabled = bVal;
						break;
					// For a Rigidbody the flag sets isKinematic rather than enabled, so Activate
					// makes the body kinematic and Deactivate hands it back to physics.
					case UnityComponentType.Rigidbody:		// "RIGIDBODY": 
						if (gameObj.GetComponent<Rigidbody>())
							gameObj.GetComponent<Rigidbody>().isKinematic = bVal;
						break;
					}
					break;
				}
			}
		}
	}
}
