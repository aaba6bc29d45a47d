using UnityEngine;

/// <summary>
/// Data holder only; it has no behaviour of its own.
/// </summary>
[System.Serializable]
public class ElementPickup : MonoBehaviour {
	
	public int atomicNumber;
	public string elementName;
	public string elementSymbol;
	public string elementDescription1;
	public string elementDescription2;

	
	// Use this for initialization
	public virtual void Start () {
		
	}
	
	// Update is called once per frame
	public virtual void Update () {
	}
	
}
