using UnityEngine;
using System.Collections;

[System.Serializable]
public class FadeTreeTrigger : MonoBehaviour {
	
	public Material trunkMaterial;
	public Material leavesMaterial;
	public float t;
	public float fadeSpeed;
	public float fadeMin;
	// The last trigger event; a fade stops once the other one comes.
	bool entered;
	
	public FadeTreeTrigger() {
		t = 1.0f;
		fadeSpeed = 0.05f;
		fadeMin = 0.25f;
	}
	
	// Use this for initialization
	public virtual void Start () {
leavesMaterial.SetFloat("_Transparency", 1.0f);
	}
	
	// Update is called once per frame
	public virtual void Update () {
	}
	
	/// <summary>
	/// Runs as a coroutine. With the defaults, t steps from 1 by 0.05 per frame and stops after
	/// about 15 frames, near 0.25.
	/// </summary>
	public virtual IEnumerator OnTriggerEnter (Collider other) {
		print ("ENTERED " + other.gameObject.name);
		t = 1;
		entered = true;
		while (t > fadeMin && entered) {
			t -= fadeSpeed;
			leavesMaterial.SetFloat("_Transparency", t);
			yield return null;
		} 
	}
	
	public virtual IEnumerator OnTriggerExit (Collider other) {
		print (" EXITTED " + other.gameObject.name);
		leavesMaterial.color = Color.white;
		// Restarts from 0 rather than from the faded value, then rises until it reaches 1.
		t = 0;
		entered = false;
		while (t < 1 && !entered) {
			t += fadeSpeed;
			leavesMaterial.SetFloat("_Transparency", t);
			yield return null;
		} 
		
	}
}
