/*
 * Hides the object's first child, the tutorial arrow, at Start, then shows it again only when the
 * Element on the same object is named "Oxygen" or "Hydrogen".
 */
using UnityEngine;

[System.Serializable]
public class ElementTutorialArrow : MonoBehaviour {
	
	public GameObject myTutorialArrow;
	public Element myElementScript;
	
	public virtual void Start () {
		myTutorialArrow = gameObject.transform.GetChild(0).gameObject;
		myTutorialArrow.SetActive(false);
		myElementScript = (Element) GetComponent("Element");
		DoTutorialArrows(myElementScript.elementName);
	}
	
	public virtual void Update () {
	
	}
	
	public virtual void DoTutorialArrows (string elementname) {
		if(elementname == "Oxygen" || elementname == "Hydrogen") {
			myTutorialArrow.SetActive(true);
		}
		
		else {
			myTutorialArrow.SetActive(false);
		}

	}
}
