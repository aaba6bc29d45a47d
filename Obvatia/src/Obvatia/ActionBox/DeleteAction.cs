/*
 * Destroys the target object, or one of its components, as selected by componentType. For
 * component kinds, bool_1 passes the work to action.PerformRecursively instead. Script and custom
 * components are found by the type name in string_2, and a message is logged when one is missing.
 * Built-in kinds, selected by unityComponent, are destroyed only if present. Unity's Destroy takes
 * effect at the end of the current frame, so the object or component remains usable for the rest
 * of this frame.
 */
using UnityEngine;
using System;

namespace Obvatia.ActionBox {
	public class DeleteAction: BaseAction {
		
		public DeleteAction(ActionInfo action): base(action) {
		}

		public override void Execute(GameObject gameObj) {
			switch (action.componentType) {
			case ComponentType.GameObject:
				// The GameObject case ignores bool_1 and destroys the object, together with its
				// children, directly.
				UnityEngine.Object.Destroy(gameObj);
				break;
			case ComponentType.ScriptComponent:
			case ComponentType.CustomComponent:
				if (action.bool_1) {
					action.PerformRecursively(gameObj);
				} else {
					// Any component type can be named here, since Destroy accepts any Component.
					Component comp = (Component)gameObj.GetComponent(action.string_2);
					if (comp != null) {
						UnityEngine.Object.Destroy(comp);
					} else {
						Debug.Log("Component " + action.string_2 + " not found in " + gameObj.name);
					}
				}
				break;
			case ComponentType.UnityComponent:
				if (action.bool_1) {
					action.PerformRecursively(gameObj);
				} else {
					// GetComponent returns only the first component of a type, so an object with
					// several of the same kind loses one per call.
					switch (action.unityComponent) {
					case UnityComponentType.Animation:
						if (gameObj.GetComponent<Animation>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<Animation>());
						break;
					case UnityComponentType.AudioSource:
						if (gameObj.GetComponent<AudioSource>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<AudioSource>());
						break;
					case UnityComponentType.Camera:
						if (gameObj.GetComponent<Camera>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<Camera>());
						break;
					case UnityComponentType.Collider:
						// A 3D collider is removed first; a 2D collider is removed only when there
						// is no 3D collider.
						if (gameObj.GetComponent<Collider>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<Collider>());
						else if (gameObj.GetComponent<Collider2D>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<Collider2D>());
						break;
					case UnityComponentType.ConstantForce:
						if (gameObj.GetComponent<ConstantForce>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<ConstantForce>());
						break;
					case UnityComponentType.GuiText:
						if (gameObj.GetComponent<GUIText>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<GUIText>());
						break;
					case UnityComponentType.GuiTexture:
						if (gameObj.GetComponent<GUITexture>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<GUITexture>());
						break;
					case UnityComponentType.HingeJoint:
						if (gameObj.GetComponent<HingeJoint>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<HingeJoint>());
						break;
					case UnityComponentType.Light:
						if (gameObj.GetComponent<Light>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<Light>());
						break;
					case UnityComponentType.ParticleEmitter:
						if (gameObj.GetComponent<ParticleEmitter>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<ParticleEmitter>());
						break;
					case UnityComponentType.Renderer:
						if (gameObj.GetComponent<Renderer>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<Renderer>());
						break;
					case UnityComponentType.Rigidbody:
						if (gameObj.GetComponent<Rigidbody>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<Rigidbody>());
						break;
					case UnityComponentType.ParticleSystem:
						if (gameObj.GetComponent<ParticleSystem>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<ParticleSystem>());
						break;
					case UnityComponentType.NetworkView:
						if (gameObj.GetComponent<NetworkView>())
							UnityEngine.Object.Destroy(gameObj.GetComponent<NetworkView>());
						break;
					}
				}
				break;
			}
		}
	}
}
