/*
 * Runs the compound-building loop: it tracks score and high score, holds up to three chosen
 * elements in a binder, checks them against the objectives and shows the result panels.
 * AddElementToBinder fills slots from the FrontEndManager's current element, and
 * RefreshBinderButton enables binding once two elements are present. BindElements looks for a
 * matching objective and calls DoBindResultPopup, which scores, fills the popup texts and always
 * ends with ClearBinder. CloseBinderResult then dismisses the popup, using the compoundJustCreated
 * flag that the popup set. CalculateGameStats, started from Start, fills the completion, drill
 * level and high score texts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public partial class GameManager : MonoBehaviour
{
	public bool isDebugVersion = false;
	/// <summary>
	/// Static, so these values are shared by every GameManager and readable without an instance;
	/// compoundCreatedScore is what DoBindResultPopup adds for each newly completed objective.
	/// </summary>
	static public int elementCollectedScore = 50;
	static public int compoundCreatedScore = 100;
	static public int groupCollectedScore = 100;
	static public int shortcutPenalty = 50;
	
	/// <summary>
	/// CalculateGameStats compares this with currentHighScore, which it replaces and saves only
	/// when this is strictly higher.
	/// </summary>
	public int currentScore = 0;
	public int currentHighScore;
	
	/// <summary>
	/// Start creates both arrays with 119 entries each.
	/// </summary>
	public bool[] collectedElements;
	public string[] collectedElementsAsSymbols;

	public Objective[] objectives;

	public int drawnBlockColliders = 0;

	/// <summary>
	/// Holds the binder contents in the order chosen. ClearBinder replaces it with a fresh
	/// three-slot array, and BindElements skips null slots.
	/// </summary>
	public Element[] elementsInBinder;
	/// <summary>
	/// Number of filled binder slots, from 0 to 3. It is also the index where AddElementToBinder
	/// writes next.
	/// </summary>
	public int numberOfElementsInBinder = 0;

	public FrontEndManager frontEndManager;

	public GameObject bindButtonObject;
	
	public PlayerControls2 playerControls;
	
	/// <summary>
	/// DoBindResultPopup sets this on a new compound. BindElements clears it at its start, and
	/// CloseBinderResult reads it to choose how to close the popup, then clears it.
	/// </summary>
	public bool compoundJustCreated = false;
	
	public int numberOfObjectivesCompleted = 0;
	
	/// <summary>
	/// Scratch references that AddElementToBinder and ClearBinder reassign on every slot update;
	/// afterwards they point at the last slot touched.
	/// </summary>
	public GameObject binderSlot;
	public Image binderSlotImage;
	public Image binderSlotEmptyImage;
	public TextMeshProUGUI binderSlotSymbol;

	public GameObject binderSlotTextObj;
	
	public Sprite emptyBindImage;

	public bool gameCompleted = false;

	public virtual void Awake()
	{
		// Looked up in Awake so playerControls is already set when the CalculateGameStats
		// coroutine reads the drill level after Start.
		playerControls = (PlayerControls2)GameObject.Find("PlayerCharacter").GetComponent(typeof(PlayerControls2));
	}
	
	// Use this for initialization
	public virtual void Start ()
	{
		Application.targetFrameRate = 60;
		
		//Get the elements in this level
		collectedElements = new bool[119];
		collectedElementsAsSymbols = new string[119];
		// FrontEndManager and the bind button must be found before ClearBinder runs, because it
		// reads the tutorial script and RefreshBinderButton toggles the button.
		frontEndManager = (FrontEndManager)gameObject.GetComponent(typeof(FrontEndManager));
			
			print ("Clear binder");
		bindButtonObject = GameObject.Find("Button_Bind");
		ClearBinder();
		
		// Runs as a coroutine so it can wait on objectives entries that are still null.
		StartCoroutine(CalculateGameStats());
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
	}
	
	public virtual void WebLink (string link)
	{
		Application.OpenURL(link); 
	}
	
	public virtual IEnumerator CalculateGameStats ()
	{
		// Recounted from zero on each run, so repeated calls don't add up.
		numberOfObjectivesCompleted = 0;
		
		for(int i = 0; i < objectives.Length; i++)
		{
			// Waits frame by frame until this entry is assigned; counting only moves on once every
			// earlier entry is non-null.
			while(objectives[i] == null)
			{
				yield return null;
			}
			
			if(objectives[i].objectiveCompleted)
				numberOfObjectivesCompleted++;
		}
		
		TextMeshProUGUI completionText = (TextMeshProUGUI)GameObject.Find("Completion_Text").GetComponent(typeof(TextMeshProUGUI));
		// Completion and drill level texts are only written when the found object carries a
		// TextMeshProUGUI.
		if(completionText)
		{
			// Ten percent per completed objective; for example, 3 completed shows "30%".
			completionText.text = (numberOfObjectivesCompleted * 10) + "%";
			
			TextMeshProUGUI drillLevelText = (TextMeshProUGUI)GameObject.Find("TextDrillLevel").GetComponent(typeof(TextMeshProUGUI));
			drillLevelText.text = "" + playerControls.currentDrillLevel;
		}
		
		TextMeshProUGUI highScoreText = (TextMeshProUGUI)GameObject.Find("HighScoreText").GetComponent(typeof(TextMeshProUGUI));
		
		//high score
		if(currentScore > currentHighScore)
		{
			// Only a strictly higher score replaces and saves the high score. An equal score
			// leaves the saved value alone.
			currentHighScore = currentScore;
			ES2.Save(currentHighScore, "highScoreFile.txt?tag=highScore");
			print("save/load - SAVING HIGH SCORE as " + currentHighScore);
		}
		
		// The high score text is written whether or not the value changed.
		highScoreText.text = "High Score:\n" + currentHighScore;
		
		yield break;
	}
	
	public virtual void StartGameplayWorld ()
	{
	}
	
	public virtual void AddElementToBinder ()
	{
		// With three elements already held (indices 0 to 2), further additions are ignored.
		if(numberOfElementsInBinder > 2)
			return;
		
		elementsInBinder[numberOfElementsInBinder] = frontEndManager.currentElementScript;
		numberOfElementsInBinder ++;
		
		// Slot objects are named Element01 to Element03. The count has already been incremented,
		// so the first element goes to Element01.
		binderSlot = GameObject.Find("Element0" + numberOfElementsInBinder);
		binderSlotImage = (Image)binderSlot.GetComponent(typeof(Image));
		
		Color newBindColour = ((Image)frontEndManager.currentElementScript.GetComponent(typeof(Image))).color;
		binderSlotImage.color = newBindColour;
		
		// With no sprite, the Image draws a plain block in the element colour copied above.
		binderSlotImage.sprite = null;
		
		binderSlotTextObj = GameObject.Find(binderSlot.name + "/Text_ElementSymbol");
		
		print("today - find object " + binderSlot.name + "/Text_ElementSymbol");
		
		binderSlotSymbol = (TextMeshProUGUI)(binderSlotTextObj.GetComponent(typeof(TextMeshProUGUI)));
		binderSlotSymbol.text = frontEndManager.currentElementSymbol;
		
		// Closes the element panel and its dimmed background once the element is placed.
		frontEndManager.currentPanelInFocus.SetActive(false);
		frontEndManager.blackFadeBackground.SetActive(false);
			
		//	Update bind button state
		RefreshBinderButton();
		
		// The tutorial check runs only while the first-time tutorial is unfinished.
		if(!frontEndManager.tutorialScript.ftue_completed)
			frontEndManager.tutorialScript.CheckIfBinderContainsTutorialElements();
	}
	
	public virtual void RefreshBinderButton ()
	{
		// Binding needs at least two elements.
		if(numberOfElementsInBinder < 2)
		{
			bindButtonObject.active = false;
		}
		else
		{
			bindButtonObject.active = true;
		}
	}
	
	public virtual void ClearBinder ()
	{
		if(frontEndManager.tutorialScript)
			{
			frontEndManager.tutorialScript.bind_TutorialArrow.SetActive(false);
			
			// At tutorial step 7, the oxygen and hydrogen arrows are shown again when the binder
			// empties.
			if(frontEndManager.tutorialScript.ftue_currentStep == 7)
			{
				frontEndManager.tutorialScript.oxygen_TutorialArrow.SetActive(true);
				frontEndManager.tutorialScript.hydrogen_TutorialArrow.SetActive(true);
			}
		}
		
		numberOfElementsInBinder = 0;
		// A new array rather than cleared entries, so BindElements sees three null slots until
		// elements are added.
		elementsInBinder = new Element[3];
		
		for(int i = 0; i < elementsInBinder.Length; i++)
		{
			binderSlot = GameObject.Find("Element0" + (i+1));
			binderSlotImage = (Image)binderSlot.GetComponent(typeof(Image));
			
			// Each of the three slots goes back to the empty sprite, a white tint and a blank
			// symbol.
			binderSlotImage.sprite = emptyBindImage;
			binderSlotImage.color = Color.white;
			
			binderSlotTextObj = GameObject.Find(binderSlot.name + "/Text_ElementSymbol");
		
			print("today - find object " + binderSlot.name + "/Text_ElementSymbol");
			
			binderSlotSymbol = (TextMeshProUGUI)(binderSlotTextObj.GetComponent(typeof(TextMeshProUGUI)));
			binderSlotSymbol.text = string.Empty;
		}
		
		//	Update bind button state
		RefreshBinderButton();
	}

	/// <summary>
	/// Checks objectives in array order, comparing only those whose element count equals the binder
	/// count. The first full match ends the search, so an earlier entry wins over a later one with
	/// the same elements. A new match marks the objective complete, raises the drill level by one
	/// and sends DisableEnemies to the Enemies object and its children. A repeat match only reports
	/// it, and no match gives the failure popup.
	/// </summary>
	public virtual void BindElements ()
	{
		print("today - binding elements!");
		
		print("today TEST - " + objectives[0].objectiveElements[0]); 
		
		int matchCount = 0;
		compoundJustCreated = false;
		
		for(int i = 0; i < objectives.Length; i++)
		{	
			if(numberOfElementsInBinder != objectives[i].objectiveNumberOfElements)
			{
				print("today - SKIPPING OBJECTIVE " + objectives[i].objectiveName + ". Element quantity in binder (" + numberOfElementsInBinder + ") not same as " + objectives[i].objectiveName + " quantity (" + objectives[i].objectiveNumberOfElements + ")");
			} 
			else 
			{
				print ("today - CHECKING OBJECTIVE:" + objectives[i].objectiveName);
				int objectiveMatchCount = 0;
				// Example with H, H, O in the binder against objective entries H, H, O: the first
				// H takes entry 0, the second H skips that taken entry and takes 1, and O takes 2,
				// giving 3 matches. Binder H, O, O gets only 2, since the second O finds no free O
				// entry.
				bool[] objectiveElementMatched = new bool[objectives[i].objectiveElements.Length];
				for(int j = 0; j < elementsInBinder.Length; j++)
				{
					if(elementsInBinder[j] == null)
					{
						continue;
					}
						
					print("today -\t\tChecking element in binder:" + elementsInBinder[j].elementName);
					for(int q = 0; q < objectives[i].objectiveElements.Length; q++)
					{
						print("today -\t\t\tChecking Objective Element:" + objectives[i].objectiveElements[q]);
						
						// Each binder element takes one objective entry with its symbol that no
						// other binder element has taken, so a repeated symbol must be repeated
						// on both sides.
						if(!objectiveElementMatched[q] && elementsInBinder[j].elementSymbol == objectives[i].objectiveElements[q])
						{
							matchCount ++;
							objectiveMatchCount++;
							objectiveElementMatched[q] = true;
							print("today -\t\t\tMATCH");
							break;
						}
					}
				}
		
				print ("today -Matches to objective " + objectives[i].objectiveName + " = " + objectiveMatchCount);
				// A full match needs every binder element to claim its own entry; with equal
				// counts, that also means every objective entry is used.
				if(objectiveMatchCount == objectives[i].objectiveNumberOfElements)
				{
					if(objectives[i].objectiveCompleted)
					{
						print ("today - " + objectives[i].objectiveName + " already created");
						DoBindResultPopup(0, objectives[i]);
					}
					else
					{
						print ("today - OBJECTIVE COMPLETE! - " + objectives[i].objectiveName);
						
						objectives[i].objectiveCompleted = true;
						
						playerControls.currentDrillLevel += 1;
						
						GameObject.Find("Enemies").BroadcastMessage("DisableEnemies");
						
						DoBindResultPopup(1, objectives[i]);
						
					}
					// Returns without the failure popup and without checking later objectives.
					return;
				}
			}
		}	
		
		print ("today - FAILED BIND! NO OBJECTIVES COMPLETED");
		DoBindResultPopup(2, null);
	}
	
	/// <summary>
	/// status 0 means already created, 1 a new compound and 2 no match; objective is null only for
	/// 2. Panel 9 serves statuses 0 and 2, and panel 10 serves status 1.
	/// </summary>
	public virtual void DoBindResultPopup (int status, Objective objective)
	{
		TextMeshProUGUI generalInfo1Text = null;
		//	Show binder result panel
		if(status == 0 || status == 2)
			StartCoroutine(frontEndManager.FocusOnPanelAdditive(frontEndManager.panels[9]));
		if(status == 1)
		{
			compoundJustCreated = true;
			StartCoroutine(frontEndManager.FocusOnPanelAdditive(frontEndManager.panels[10]));
		}
			
		generalInfo1Text = (TextMeshProUGUI)GameObject.Find("Text_GeneralInfo1").GetComponent(typeof(TextMeshProUGUI));
		
		//Text to talk about compounds that player created previously
		if(status == 0)
		{
			generalInfo1Text.text = "You have already created " + objective.objectiveName + ". Check your logbook and try to create a new compound.";
		}
		//Compound 'win' condition popup
		if(status == 1)
		{
			frontEndManager.audioManager.Fsm.Event("victory");
			
			generalInfo1Text.text = GetCompoundString(objective);
			
			Image compoundImage = (Image)GameObject.Find("Image_NewCompound").GetComponent(typeof(Image));
			// The sprite must sit in a Resources CompoundImages folder under exactly the
			// objective's name; Resources.Load returns null when none is found.
			compoundImage.sprite = (Sprite)Resources.Load("CompoundImages/" + objective.objectiveName, typeof(Sprite));
			
			TextMeshProUGUI generalInfo2Text = (TextMeshProUGUI)GameObject.Find("Text_GeneralInfo2").GetComponent(typeof(TextMeshProUGUI));
			generalInfo2Text.text = "New drill level achieved!";
			TextMeshProUGUI generalInfo3Text = (TextMeshProUGUI)GameObject.Find("Text_GeneralInfo3").GetComponent(typeof(TextMeshProUGUI));
			// The converted symbol is stored back on the objective, so later reads of
			// objectiveSymbol get the converted form.
			objective.objectiveSymbol = SubscriptCompoundNumbers(objective.objectiveSymbol);
			generalInfo3Text.text = "" + objective.objectiveSymbol;
			TextMeshProUGUI generalInfo4Text = (TextMeshProUGUI)GameObject.Find("Text_GeneralInfo4").GetComponent(typeof(TextMeshProUGUI));
			generalInfo4Text.text = "" + playerControls.currentDrillLevel;
			TextMeshProUGUI generalInfo5Text = (TextMeshProUGUI)GameObject.Find("Text_GeneralInfo5").GetComponent(typeof(TextMeshProUGUI));
			generalInfo5Text.text = "" + objective.objectiveName;
			
			//player score increase!
			currentScore += compoundCreatedScore;
			
			// The drill level is capped at 10, and reaching it marks the game complete;
			// CloseBinderResult then shows the final message.
			if(playerControls.currentDrillLevel >= 10)
			{
				//completed the game!
				playerControls.currentDrillLevel = 10;
				gameCompleted = true;
			}
		}
		//Error popup
		if(status == 2)
		{
			generalInfo1Text.text = "The elements that you tried to combine are not on the list of required compounds in your log book. Check your log book and try again with different elements!";
		}
		
		// Every outcome empties the binder, so the player picks elements again after each attempt.
		ClearBinder();
	}	
	
	public virtual void CloseBinderResult ()
	{
		print("today - closing binder result");
		frontEndManager.blackFadeBackground.SetActive(false);
		
		// After a new compound, the view returns to panel 0, and once gameCompleted is set the
		// congratulations text is shown on panel 9. Other results just hide the current panel.
		if(compoundJustCreated)
		{
			frontEndManager.FocusOnPanel(frontEndManager.panels[0]);
			compoundJustCreated = false;
			
			if(gameCompleted)
			{
				StartCoroutine(frontEndManager.FocusOnPanelAdditive(frontEndManager.panels[9]));
				TextMeshProUGUI generalInfo1Text = (TextMeshProUGUI)GameObject.Find("Text_GeneralInfo1").GetComponent(typeof(TextMeshProUGUI));
				generalInfo1Text.text = "Congratulations! You did it! You have created all the compounds in your logbook.";
			}
		}
		else
		{
			frontEndManager.currentPanelInFocus.SetActive(false);
		}
	}
	
	public virtual string GetCompoundString (Objective objective)
	{
		string result = null;
		
		// Names not listed leave result null. Only Water passes its symbol through
		// SubscriptCompoundNumbers, Methane inserts the raw symbol, and the other texts are fixed.
		switch(objective.objectiveName)
		{
			case "Water":
				result = "Awesome work! With the elements you've collected, you have succesfully combined them to form " + objective.objectiveName + " (" + SubscriptCompoundNumbers(objective.objectiveSymbol) + ").";
				break;
			case "Methane":
				result = "Amazing! You've collected more elements.  Carbon & Hydrogen make Methane (" + objective.objectiveSymbol + ") a natural gas we all make!.";
				break;
			case "Lithium Sulphate":
				result = "Fantastic! You've added Lithium to Sulphur atoms and made Lithium Sulphate (Li2So4) used in medicine.";
				break;
			case "Sulphur Dioxide":
				result = "Excellent! Don't tell your parents, but you've just made Sulphur Dioxide (SO2) a poisonous smelly gas!";
				break;
			case "Iron Iodide":
				result = "You're a Star! One atom of iron with two atoms of iodine makes Iron Iodide (FeI2).";
				break;
			case "Copper Nitrate":
				result = "Power to you! Now you have Copper Nitrate (CuNO3). Blue crystals you can make in your school lab.";
				break;
			case "Potassium Fluoride":
				result = "Nice! You've made Potassium Fluoride molecules (KF), but fluoride by it's self is far more useful.";
				break;
			case "Sodium Chloride":
				result = "You’re a winner!  Sodium Chloride (NaCl) is salt.  In sea water and crisps shouldn't be without it!";
				break;
			case "Calcium Carbonate":
				result = "Well done you! Calcium Carbonate (CaCO3) makes chalk, limestone, marble and even sea shells.";
				break;
			case "Francium Fluoride":
				result = "This stuff can't be made, but if it could, there would be an enormous explosion!";
				break;
		}
		
		return result;
	}
}
