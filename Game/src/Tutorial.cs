using UnityEngine;
using TMPro;

/// <summary>
/// The first-time tutorial. Steps: 0 on first entering the world (FrontEndManager shows
/// ftue_String_01), 1 and 2 collecting hydrogen and oxygen, 3 at the periodic table, 5 back in the
/// world, 6 at the periodic table, 7 at the logbook and the binder; then ftue_completed.
/// </summary>
[System.Serializable]
public class Tutorial : MonoBehaviour {
	
	static public string ftue_String_01 = "Welcome to your world of atoms! Drill through the blocks to collect hydrogen and oxygen.";
	
	public bool ftue_completed;
	public int ftue_currentStep;
	public bool drillTempWarningDone;
	
	public GameObject hydrogen_TutorialArrow;
	public GameObject oxygen_TutorialArrow;
	public GameObject addToBinder_TutorialArrow;
	public GameObject bind_TutorialArrow;
	
	public FrontEndManager frontEndManager;
	public GameManager gameManager;
	
	public virtual void Awake () {
		frontEndManager = (FrontEndManager) GetComponent(typeof(FrontEndManager));
		gameManager = (GameManager) GetComponent(typeof(GameManager));
	}
	
	public virtual void ShowTip (string tip) {
		StartCoroutine(frontEndManager.FocusOnPanelAdditive(frontEndManager.panels[12]));
		TextMeshProUGUI tutorialText = (TextMeshProUGUI) GameObject.Find("Text_Tutorial").GetComponent(typeof(TextMeshProUGUI));
		tutorialText.text = tip;
	}
	
	/// <summary>
	/// Called when a pickup's card closes: at step 1 or 2, once both hydrogen (1) and oxygen (8)
	/// are collected the player is sent back to the lab.
	/// </summary>
	public virtual void CheckReturnToLabTutorial () {
		if(ftue_completed || ftue_currentStep < 1 || ftue_currentStep > 2)
			return;
		
		if(gameManager.collectedElements[1] && gameManager.collectedElements[8]) {
			ShowTip("You have hydrogen and oxygen! Walk back into the lab.");
			ftue_currentStep = 3;
		}
		else if(ftue_currentStep == 1) {
			ShowTip("Great, an element! Now find the other one.");
			ftue_currentStep = 2;
		}
	}
	
	public virtual void PtableTutorial () {
		ShowTip("This is your periodic table. The elements you have collected turn green.");
		// The next tip waits in the game world.
		ftue_currentStep = 5;
	}
	
	public virtual void GameWorldTutorial () {
		ShowTip("Every block heats your drill. Cool it down in the repair zone.");
		ftue_currentStep = 6;
	}
	
	public virtual void BindingTutorial () {
		ShowTip("Open your logbook to see the compounds you can make.");
		ftue_currentStep = 7;
	}
	
	public virtual void TutorialDrillIncrease () {
		ShowTip("Each new compound raises your drill level. Add hydrogen and oxygen to the binder.");
		hydrogen_TutorialArrow.SetActive(true);
		oxygen_TutorialArrow.SetActive(true);
	}
	
	/// <summary>
	/// The last step: with hydrogen and oxygen both in the binder, the bind arrow shows and the
	/// tutorial is complete.
	/// </summary>
	public virtual void CheckIfBinderContainsTutorialElements () {
		if(ftue_currentStep != 7)
			return;
		
		bool hydrogen = false;
		bool oxygen = false;
		for(int i = 0; i < gameManager.elementsInBinder.Length; i++) {
			if(gameManager.elementsInBinder[i] == null)
				continue;
			if(gameManager.elementsInBinder[i].elementSymbol == "H")
				hydrogen = true;
			if(gameManager.elementsInBinder[i].elementSymbol == "O")
				oxygen = true;
		}
		hydrogen_TutorialArrow.SetActive(!hydrogen);
		oxygen_TutorialArrow.SetActive(!oxygen);
		addToBinder_TutorialArrow.SetActive(false);
		
		if(hydrogen && oxygen) {
			bind_TutorialArrow.SetActive(true);
			ShowTip("Now press Bind to make water!");
			ftue_currentStep++;
			ftue_completed = true;
		}
	}
	
	/// <summary>
	/// Shown once, the first time the drill is too hot to go on.
	/// </summary>
	public virtual void TutorialDrillTempWarning () {
		if(drillTempWarningDone)
			return;
		ShowTip("Your drill is too hot! Cool it down in the repair zone.");
		drillTempWarningDone = true;
	}
}
