/*
 * Turns an element tile into a tappable button that opens a detail panel. Start finds the
 * FrontEndManager on the object named "Game Manager", flags Block-tagged tiles as attached to a
 * pickup so they ignore taps, and subscribes to EasyTouch's tap event, which OnDestroy removes.
 * Each time the tile is enabled, taps are blocked for half a second. A tap on this tile plays a
 * sound, copies its name, symbol, descriptions, facts, group and atomic number into the manager,
 * and opens panel 7.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class Element : MonoBehaviour {
	
	public bool isCollected;	
	public int elementAtomicNumber;
	public string elementName;
	public string elementSymbol;
	public string elementGroup;
	public string elementGroupNumber;
	public string elementDescription0;
	public string elementDescription1;
	public string elementDescription2;
	public Image elementImage;
	
	public string elementFact1;
	public string elementFact2;
	
	public BoxCollider2D myCollider;
		
	public FrontEndManager frontEndManager;
	
	public bool isAttachedToPickup;
	public bool readyForTapping;
	
	public virtual void Start () {
		frontEndManager = (FrontEndManager) GameObject.Find("Game Manager").GetComponent(typeof(FrontEndManager));
		
		//set bool to tell element position code to ignore
		//and to control element pop-ups
		if(gameObject.tag == "Block") {
			isAttachedToPickup = true;
		}
		
		// The tap event is static, so every Element hears every tap; the checks in OnSimpletap
		// filter them.
		EasyTouch.On_SimpleTap += OnSimpletap;
		
	}
	
	public virtual void OnDisable() {
	}
	
	public virtual void OnDestroy() {
		EasyTouch.On_SimpleTap -= OnSimpletap;
	}
	
	public virtual void OnEnable() {
		StartCoroutine(EnableButtons());
	}
	
	public virtual IEnumerator EnableButtons(){
		// Reset on each enable, so a tap arriving within 0.5 seconds of the tile appearing is
		// ignored.
		readyForTapping = false;
		yield return new WaitForSeconds(0.5f);
		readyForTapping = true;
	}
	
	public virtual void OnSimpletap(Gesture gesture){
		
		
		if (isAttachedToPickup == true) {
			return;
		}
		
		if(readyForTapping == false) {
			return;
		}
		
					
		// Only the tile the tap landed on continues; all others return here.
		if(gesture.pickedUIElement ==  gameObject) {

			frontEndManager.audioManager.Fsm.Event("button_element");	
			
			// Name and symbol are read from the child text objects, overwriting the serialized
			// values before they are passed on.
			elementName = ((TextMeshProUGUI) gesture.pickedUIElement.transform.FindChild("Text_ElementName").GetComponent(typeof(TextMeshProUGUI))).text;
			elementSymbol = ((TextMeshProUGUI) gesture.pickedUIElement.transform.FindChild("Text_ElementSymbol").GetComponent(typeof(TextMeshProUGUI))).text;
			
			frontEndManager.currentElementScript = this;
			
			// A single ellipsis character in a fact becomes three dots.
			elementFact1 = elementFact1.Replace("…","...");
			elementFact2 = elementFact2.Replace("…","...");
			
			print("Element name is " + elementName);
			
			frontEndManager.currentElement = (Element) gesture.pickedUIElement.GetComponent(typeof(Element));
			frontEndManager.currentElementName = elementName;
			frontEndManager.currentElementSymbol = elementSymbol;
			frontEndManager.currentElementDescription0 = elementDescription0;
			frontEndManager.currentElementDescription1 = elementDescription1;
			frontEndManager.currentElementDescription2 = elementGroup;
			frontEndManager.currentElementGroupNumber = elementGroupNumber;
			frontEndManager.currentElementDescription3 = elementFact1;
			frontEndManager.currentElementDescription4 = elementFact2;
			frontEndManager.currentElementAtomicNumber = elementAtomicNumber.ToString();
			
			StartCoroutine(frontEndManager.FocusOnPanelAdditive(frontEndManager.panels[7]));
		}
	}
	
	void OnBecameVisible() {
	}
		
	void OnBecameInvisible() {
	}	
}
