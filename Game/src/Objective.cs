/*
 * Drives one objective card in the UI. Awake finds the scene's game manager and the card's child
 * text and image components by fixed paths. Start waits for the manager, copies the three element
 * fields into an array, counts the used slots and loads the compound sprite by name. Each time the
 * card is enabled, DisplayObjectivePanel shows the name, formula and required elements, hides an
 * unused third slot, turns collected elements green and shows the tick only for a completed
 * objective.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

[System.Serializable]
public class Objective : MonoBehaviour 
{
	public int objectiveId;
	public bool objectiveCompleted;
	public int objectiveNumberOfElements;

	public string objectiveName;
	public string objectiveElement1;
	public string objectiveElement2;
	public string objectiveElement3;
	public string[] objectiveElements;
	public string objectiveSymbol;

	public GameManager gameManager;
	public TextMeshProUGUI objectiveNameText;
	public TextMeshProUGUI objectiveElement1_text;
	public TextMeshProUGUI objectiveElement2_text;
	public TextMeshProUGUI objectiveElement3_text;

	public Image compoundStatusImage;
	public Image compoundStatusTick;
    
    public virtual void	Awake()
    {
        gameManager 			= (GameManager)GameObject.Find("Game Manager").GetComponent(typeof(GameManager));

        objectiveNameText       = (TextMeshProUGUI)this.gameObject.transform.Find("Text_CompoundName").GetComponent(typeof(TextMeshProUGUI));

        // Fixed at three slots, one per element field, which AssignObjectivesArray fills by index.
        objectiveElements 			= new string[3];
        
        objectiveElement1_text 		= (TextMeshProUGUI)this.gameObject.transform.Find("ReqPanel/ChemReq1/ChemReq1Text").GetComponent(typeof(TextMeshProUGUI));
		objectiveElement2_text 		= (TextMeshProUGUI)this.gameObject.transform.Find("ReqPanel/ChemReq2/ChemReq2Text").GetComponent(typeof(TextMeshProUGUI));
		objectiveElement3_text 		= (TextMeshProUGUI)this.gameObject.transform.Find("ReqPanel/ChemReq3/ChemReq3Text").GetComponent(typeof(TextMeshProUGUI));

 		compoundStatusImage			= (Image)this.gameObject.transform.Find("CompoundStatusImageBG/CompoundStatusImage").GetComponent(typeof(Image));
		compoundStatusTick			= (Image)this.gameObject.transform.Find("CompoundStatusTick").GetComponent(typeof(Image));
	}

    public virtual IEnumerator	Start()
    {
        // Awake has already set the reference, so this normally ends at once; otherwise it yields
        // one frame per pass.
        while (gameManager == null)
        	yield return null;

        AssignObjectivesArray();
        AssignObjectiveImage();
    }

	public virtual void AssignObjectivesArray()
	{
		objectiveElements[0] = objectiveElement1;
		objectiveElements[1] = objectiveElement2;
		objectiveElements[2] = objectiveElement3;

		CountElements();
	}

	public virtual void AssignObjectiveImage()
	{
		compoundStatusImage.sprite = (Sprite)Resources.Load("CompoundImages/" + objectiveName, typeof(Sprite));
	}

	public virtual void	Update()
	{
		
	}

	public virtual void	OnEnable()
    {
		StartCoroutine(DisplayObjectivePanel());
    }

	public virtual void	CountElements()
	{
		objectiveNumberOfElements = 0;
		for (int i = 0; i < objectiveElements.Length; i++)
		{
			// An unused slot holds the text "null", not a null reference; elements "H", "O",
			// "null" give a count of 2.
			if (objectiveElements[i] != "null")
				objectiveNumberOfElements++;
		}
	}

	public virtual IEnumerator	DisplayObjectivePanel() 
	{		
		// Without a formula the panel is left as it was.
		if (objectiveSymbol == null)
		{
			yield break;
		}

		objectiveSymbol = gameManager.SubscriptCompoundNumbers(objectiveSymbol);

		objectiveNameText.text = objectiveName + "\n" + objectiveSymbol;

		objectiveElement1_text.text = objectiveElement1;
		objectiveElement2_text.text = objectiveElement2;
		objectiveElement3_text.text = objectiveElement3;

		objectiveElement1_text.color = Color.white;
		objectiveElement2_text.color = Color.white;
		objectiveElement3_text.color = Color.white;


		if (objectiveElement3_text.text == "null")
		{
			objectiveElement3_text.text 								= string.Empty;
			objectiveElement3_text.enabled 							= false;
			// Deactivates the text's parent object, hiding the whole third requirement slot rather
			// than just its text.
			objectiveElement3_text.gameObject.transform.parent.transform.gameObject.SetActive(false);
		}

		// Matching is by exact string equality, so a slot turns green when any collected symbol
		// equals its text.
		for (var i = 0; i < gameManager.collectedElementsAsSymbols.Length; i++)
		{
			if (gameManager.collectedElementsAsSymbols[i] == objectiveElement1_text.text) 
				objectiveElement1_text.color = Color.green;
			if (gameManager.collectedElementsAsSymbols[i] == objectiveElement2_text.text) 
				objectiveElement2_text.color = Color.green;
			if (gameManager.collectedElementsAsSymbols[i] == objectiveElement3_text.text) 
				objectiveElement3_text.color = Color.green;
		}

		if (objectiveCompleted == true)
		{
			compoundStatusImage.color = Color.white;
			// Only alpha changes, keeping the tick's own tint: 1 here shows it and 0 below hides
			// it, while the compound image goes white when done and black otherwise.
			compoundStatusTick.color  = new Color(compoundStatusTick.color.r, compoundStatusTick.color.g, compoundStatusTick.color.b, 1);
		}
		else
		{
			compoundStatusImage.color = Color.black;
			compoundStatusTick.color  = new Color(compoundStatusTick.color.r , compoundStatusTick.color.g, compoundStatusTick.color.b, 0);
		}
		
		yield return null;
	}
 

}
