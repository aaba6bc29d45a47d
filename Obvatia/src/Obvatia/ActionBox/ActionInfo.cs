/*
 * Describes one configurable action and runs it on game objects. The Perform coroutines roll a
 * number from 0 to 100 against probability and wait for delay. For each target, PerformGameObj
 * builds a BaseAction subclass chosen by actionType, passes it this ActionInfo, and calls Execute
 * on the target. PerformRecursively runs the action at once over a transform and all its
 * descendants, with delay, probability and bool_1 overridden for the walk and restored afterwards.
 * GetPonibleName builds a readable label from actionType and the general-purpose fields.
 */
namespace Obvatia.ActionBox
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	[System.Serializable]	
	public class ActionInfo : NamedObject 
	{
		public ActionType actionType;
		public GameObject[] gameObjects;

		public AnimationClip animation;
		public AudioClip audioClip;
		public bool bool_1;
		public bool bool_2;
		public string string_1;
		public string string_2;
		public string string_3;
		public int int_1;
		public int int_2;
		public float float_1;
		public Vector3 vector3;
		public WrapMode wrapMode;
		public ComponentType componentType;
		public UnityComponentType unityComponent;
		
		public float probability;
		public float delay;
		public float duration;
		public AnimationCurve animCurve;
		
		/// <summary>
		/// Holds the action built by the latest PerformGameObj call; each call replaces it.
		/// </summary>
		private BaseAction action;
	
		public ActionInfo()
		{
		
		}
		
		private void PerformGameObj(GameObject gameObj)
		{
			// Activate and Deactivate share ChangeStateAction. A type with no case here leaves
			// action as the previous call built it, and Execute runs on that.
			switch (actionType)
			{
				case ActionType.LoadScene: 		action = new LoadSceneAction(this);		break;
				case ActionType.PlaySound: 		action = new PlaySoundAction(this);		break;				
				case ActionType.Activate:
				case ActionType.Deactivate:
					action = new ChangeStateAction(this);							break; 															
				case ActionType.Delete: 		action = new DeleteAction(this);		break;
				case ActionType.SendMessage:	action = new SendMessageAction(this); 	break;
				case ActionType.Animate: 		action = new AnimateAction(this);		break;
				case ActionType.Create:			action = new CreateAction(this); 		break;
				case ActionType.Move:			action = new MoveAction(this); 			break;
				case ActionType.Rotate:			action = new RotateAction(this); 		break;							  
				case ActionType.Scale:			action = new ScaleAction(this); 		break;
				case ActionType.LookAt:			action = new LookAtAction(this); 		break;
				case ActionType.Follow:			action = new FollowAction(this); 		break;
			}
			action.Execute(gameObj);
		}
		
		public IEnumerator Perform()
		{		
			// The roll is a float in the inclusive range 0 to 100. With probability 30, a roll of
			// 25 runs the action and a roll of 60 skips it. With probability 100, every roll
			// passes.
			if(Random.Range(0f,100f) <= probability)
			{
				// A negative delay neither waits here nor yields below, so the action runs with no
				// yield at all.
				if (delay>0) yield return new WaitForSeconds(delay);
	
				// One try wraps the whole loop. An exception on one target stops the remaining
				// targets, and the error is logged instead of ending the coroutine.
				try
				{		
					if (gameObjects != null)
					{
						for (int i=0;i<gameObjects.Length;i++)
						   if (gameObjects[i]) 
						   {
								PerformGameObj(gameObjects[i]);
						   }
					}					   
				}		
				catch (System.Exception e) 
				{
						Debug.Log("ActionBOX can't do \""+actionType.ToString()+"\" action.\n"+e.ToString());
				}
				// With no delay, the coroutine still yields one frame after acting.
				if (delay==0) yield return null;
									
			}
			else yield return null;
		}
		
		/// <summary>
		/// Same roll, delay and error handling as Perform(), but for a single target passed in
		/// instead of the gameObjects array.
		/// </summary>
		public IEnumerator Perform(GameObject overGameObject)
		{		
			if(Random.Range(0f,100f) <= probability)
			{
				if (delay>0) yield return new WaitForSeconds(delay);
	
				try
				{		
					if (overGameObject!=null)
					{
						   PerformGameObj(overGameObject);   
					}				
				}		
				catch (System.Exception e) 
				{
						Debug.Log("ActionBOX can't do \""+actionType.ToString()+"\" action.\n"+e.ToString());
				}
				if (delay==0) yield return null;				
			}
			else yield return null;		
		}
		
		public void PerformRecursively(GameObject gameObj)
		{
			float tempDelay = delay;
			float tempProbability = probability;
			bool recursive = bool_1;
			
			delay = 0;
			// The built action receives this ActionInfo. During the walk it sees no delay, a
			// probability of 101 (above any roll) and bool_1 cleared; the original values are put
			// back once the walk returns.
			probability = 101;
			bool_1 = false;
			PerformRecursively(gameObj.transform);
			probability = tempProbability;
			delay = tempDelay;	
			bool_1 = recursive;			
		}
		
		/// <summary>
		/// Depth-first, parent before children, in child index order. A root with children A and B,
		/// where A has child C, is visited as root, A, C, B.
		/// </summary>
		private void PerformRecursively(Transform transf)
		{
			PerformGameObj(transf.gameObject);
			for (int i=0;i<transf.childCount;i++)
				PerformRecursively(transf.GetChild(i));
		}

		public override bool Equals(object obj)
		{
		    // base.Equals must hold before the cast, and then each listed setting must match.
		    if(!base.Equals(obj))return false;
			ActionInfo action = (ActionInfo)obj;		
			bool result =    action.animation==animation
						  && action.audioClip==audioClip							
						  && action.bool_1 == bool_1
						  && action.bool_2		==	bool_2
						  && action.componentType	==	componentType
						  && action.delay	==	delay		
						  && action.float_1	==	float_1
						  && action.int_1	==	int_1	
						  && action.int_2	==	int_2	
						  && action.probability	==	probability
						  && action.unityComponent	==	unityComponent
						  && action.vector3		==	vector3
						  && action.wrapMode	==	wrapMode;
			
			return result;
		}

        public override int GetHashCode()
        {
            // Uses the base hash.
            return base.GetHashCode();
        }

        protected override string GetPonibleName()
        {
            string aux;
            if (actionType == ActionType.LoadScene)
                aux = "Load scene '" + ((string_1 == string.Empty) ? string.Empty : string_1) + "'";
            else if (actionType == ActionType.PlaySound)
                aux = "Play sound '" + ((audioClip==null) ? string.Empty : audioClip.name) + "'";					
            else
            {
                aux = actionType.ToString();
                string goName = string.Empty;

                // A non-zero int_1 labels the target MYSELF, whatever gameObjects holds. Otherwise
                // the first object's name is used, with ", ..." if there are more. Two objects
                // named Door and Gate give "Door, ...".
                if (int_1 != 0) goName = "MYSELF";
                else if (gameObjects == null || gameObjects.Length == 0 || gameObjects[0] == null) goName = "EMPTY";
                else
                {
                    goName = gameObjects[0].name;

                    if (gameObjects.Length > 1)
                        goName += ", ...";
                }
                switch (actionType)
                {
                    case ActionType.Activate:
                    case ActionType.Deactivate:
                    case ActionType.Delete:
                        {
                            // Only component types that carry a name (string_2) or a Unity
                            // component enum add a suffix; any other componentType leaves just the
                            // action name.
                            if (componentType == ComponentType.CustomComponent ||
                                componentType == ComponentType.ScriptComponent)
                                aux += " " + string_2;
                            else if (componentType == ComponentType.UnityComponent)
                                aux += " " + unityComponent.ToString();
                        }
                        break;
                    case ActionType.SendMessage:
                        {
                            // Replaces the action name entirely. For example, string_1 Open and
                            // string_3 fast give "Send Open(fast)".
                            aux = "Send " + string_1 +
                                  ((string_3 == string.Empty) ? string.Empty : "(" + string_3 + ")");
                        }
                        break;
                    case ActionType.Animate:
                        {
                            if (bool_1)
                            {
                                // When bool_1 is set, wrapMode picks which parameter kind the
                                // label names. Any other wrapMode keeps the plain action name.
                                switch (wrapMode)
                                {
                                    case (WrapMode.Default):
                                        aux = "Set state " + string_1;
                                        break;
                                    case (WrapMode.Once):
                                        // A non-zero int_2 reads as True.
                                        aux = "Set bool " + string_1 + "=" + (int_2 != 0).ToString();
                                        break;
                                    case (WrapMode.PingPong):
                                        aux = "Set int " + string_1 + "=" + int_2.ToString();
                                        break;
                                    case (WrapMode.ClampForever):
                                        aux = "Set float " + string_1 + "=" + float_1.ToString();
                                        break;
                                }
                            }
                            else
                            {
                                aux += " Clip";
                                if (animation != null)
                                    aux += " " + animation.name;
                            }
                        }
                        break;
                }
                // Every type except LoadScene and PlaySound ends with the target label. Activate
                // on Door and Gate with no component suffix gives "Activate 'Door, ...'".
                aux += " '" + goName + "'";
            }
            return aux;
        }
		/// <summary>
		/// This type registers no children.
		/// </summary>
		public override void RegisterChilds(){}
	}
}
