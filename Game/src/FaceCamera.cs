using UnityEngine;

/// <summary>
/// Also runs in the editor.
/// </summary>
[System.Serializable]
[ExecuteInEditMode()]
public class FaceCamera : MonoBehaviour {
	
	public Transform target;
	
	// Use this for initialization
	public virtual void Start () {
		if(target == null)
			target = GameObject.Find("Main Camera").transform;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// Copies the camera's rotation instead of turning to look at it, so the sprite stays
		// parallel to the view.
		if(target)
		transform.rotation = target.rotation;
	}
}
