using UnityEngine;
using System.Collections;

/// <summary>
/// Receives "TriggerScalePulse": scales the object up for a moment and back.
/// </summary>
[System.Serializable]
public class ScalePulse : MonoBehaviour {
	
	public float pulseScale = 1.3f;
	public float pulseTime = 0.2f;
	public bool pulsing;
	
	public virtual void TriggerScalePulse () {
		// The heat check sends this every frame, so a pulse under way is left to finish.
		if(!pulsing)
			StartCoroutine(Pulse());
	}
	
	public virtual IEnumerator Pulse () {
		pulsing = true;
		Vector3 startScale = transform.localScale;
		transform.localScale = startScale * pulseScale;
		yield return new WaitForSeconds(pulseTime);
		transform.localScale = startScale;
		pulsing = false;
	}
}
