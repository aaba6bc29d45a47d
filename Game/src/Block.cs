using UnityEngine;
using System.Collections;

/// <summary>
/// A block of the map (tag "Block"). The player's drill needs drillLevelReq; a dangerous block
/// kills and an impenetrable one stops the player.
/// </summary>
[System.Serializable]
public class Block : MonoBehaviour {
	
	public GameObject destroyedEffect;
	public int drillLevelReq = 1;
	public bool isDangerous;
	public bool impenetrable;
	
	/// <summary>
	/// Drilling removes the block. A block that carries an Element is collected first and its
	/// card opens as a pickup, so closing it returns to play.
	/// </summary>
	public virtual IEnumerator Drill () {
		Element element = (Element) GetComponent(typeof(Element));
		if(element != null) {
			Collect(element);
		}
		Destroy(gameObject);
		yield break;
	}
	
	public virtual void Collect (Element element) {
		GameManager gameManager = (GameManager) GameObject.Find("Game Manager").GetComponent(typeof(GameManager));
		FrontEndManager frontEndManager = gameManager.frontEndManager;
		
		gameManager.collectedElements[element.elementAtomicNumber] = true;
		gameManager.collectedElementsAsSymbols[element.elementAtomicNumber] = element.elementSymbol;
		gameManager.currentScore += GameManager.elementCollectedScore;
		frontEndManager.UpdateScoreDisplay();
		
		frontEndManager.currentElementScript = element;
		frontEndManager.currentElement = element;
		frontEndManager.currentElementName = element.elementName;
		frontEndManager.currentElementSymbol = element.elementSymbol;
		frontEndManager.currentElementDescription0 = element.elementDescription0;
		frontEndManager.currentElementDescription1 = element.elementDescription1;
		frontEndManager.currentElementDescription2 = element.elementGroup;
		frontEndManager.currentElementGroupNumber = element.elementGroupNumber;
		frontEndManager.currentElementDescription3 = element.elementFact1;
		frontEndManager.currentElementDescription4 = element.elementFact2;
		frontEndManager.currentElementAtomicNumber = element.elementAtomicNumber.ToString();
		
		// Runs on the front end, since this block is destroyed right after.
		frontEndManager.StartCoroutine(frontEndManager.FocusOnPanelAdditive(frontEndManager.panels[7]));
	}
}
