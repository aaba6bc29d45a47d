/*
 * Drives the front-end UI of the game, switching between full-screen panels, opening overlay
 * panels, pausing and unpausing, and filling the element info panel. FocusOnPanel is the main
 * entry: it restores and hides the previously focused panel, snaps the new one into place, and
 * then runs name-based setup for the game world, main menu, periodic table, logbook and pause
 * screens. FocusOnPanelAdditive opens a panel on top of the current one without hiding the others.
 * Both share panelRectTransform and the panelStartPosition fields, so only the most recently
 * focused panel's original offsets can be restored. Tutorial progress, auto-save and the
 * add-to-binder button all branch on this shared state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

[System.Serializable]//variables of custom classes may only be shown in the inspector if they are DECLARED with System.Serializable 
public class FrontEndManager : MonoBehaviour
{
    /// <summary>
    /// Element names grouped by the fallback picture PopulateInfoPanel shows when no picture exists
    /// for that element name. Matching is exact and case-sensitive against currentElementName.
    /// </summary>
    private string[] skull_Array = new string[] { "Chlorine", "Rubidium", "Cadmium", "Mercury", "Thalium", "Lead"};
    private string[] burns_Array = new string[] { "Magnesium", "Potassium", "Strontium", "Zirconium" }; 
    private string[] victorian_Array = new string[] { "Phosphorus", "Gallium", "Krypton"};
    private string[] silver_Array = new string[] { "Silicon", "Scandium", "Zinc", "Yttrium", "Silver", "Indium", "Tin", "Tellurium", "Samarium", "Europium", "Dysprosium", "Erbium", "Thulium", "Ytterbium", "Hafnium", "Tantalum", "Protactinium" };
    private string[] alloy_Array = new string[] { "Vanadium", "Chromium", "Manganese", "Iron" };
    private string[] strong_Array = new string[] { "Titanium", "Niobium", "Ruthenium", "Neodymium", "Tungsten", "Rhenium" };
    private string[] expensive_Array = new string[] { "Rhodium", "Palladium", "Iridium", "Gold", "Osmium" };
    private string[] ambulance_Array = new string[] { "Technetium", "Barium", "Gadolinium", "Holmium", "Lutetium", "Bismuth", "Roentgenium" };
    private string[] explosive_Array = new string[] { "Fermium", "Plutonium", "Uranium", "Francium", "Caesium", "Xenon" };
    private string[] car_Array = new string[] { "Lanthanum", "Cerium", "Praseodymium", "Platinum" };
    private string[] radioactive_Array = new string[] { "Mendelevium", "Nobelium", "Lawrencium", "Rutherfordium", "Dubnium", "Seaborgium", "Bohrium", "Hassium", "Meitnerium", "Darmstadtium", "Copernicium", "Ununtrium", "Flerovium", "Ununpentium", "Livermorium", "Ununseptium", "Ununoctium" };

    /// <summary>
    /// Indexed by SetStripeColour in a fixed group order, from 0 for NonMetal to 9 for Actinide, so
    /// it needs at least ten entries.
    /// </summary>
    public Color[] elementGroupColours;
    public bool preventSlideIn = false;
    public GameObject previousPanel;
    public GameObject currentPanelInFocus;
    public GameObject[] panels;//please note that there is an order that they are declared 
    public GameObject touchPad;
    public bool isPaused = false;
    public bool isInGameWorld;

    [HideInInspector]
    public RectTransform panelRectTransform;

    /// <summary>
    /// Holds the focused panel's original offsetMin.x and offsetMax.x, not an x/y point.
    /// RepositionCurrentPanel uses it to move the panel back.
    /// </summary>
    public Vector2 panelStartPosition_x;
    /// <summary>
    /// Holds the focused panel's original offsetMin.y and offsetMax.y, restored by
    /// RepositionCurrentPanel.
    /// </summary>
    public Vector2 panelStartPosition_y;

    //DISPLAYING CURRENT ELEMENT
    public Element currentElement;

    public string currentElementName;
    public string currentElementAtomicNumber;
    public string currentElementSymbol;
    public string currentElementDescription0;
    public string currentElementDescription1;
    public string currentElementDescription2;
    public string currentElementGroupNumber;

    public string currentElementDescription3;
    public string currentElementDescription4;


    public Sprite currentElementStatusImage;
    /// <summary>
    /// Index 0 is shown for an element not yet collected and index 1 for a collected one.
    /// </summary>
    public Sprite[] currentElementStatusImages;

    public Element currentElementScript;
    public PlayMakerFSM audioManager;
    public Image currentElementImage;

    /// <summary>
    /// Skips a single auto-save. FocusOnPanel clears it again after the periodic table is shown,
    /// whether or not the save ran.
    /// </summary>
    public bool doNotSave;

    [HideInInspector]
    public TextMeshProUGUI currentElementDescription0_Text;
    [HideInInspector]

    public TextMeshProUGUI currentElementDescription1_Text;
    [HideInInspector]

    public TextMeshProUGUI currentElementDescription2_Text;
    [HideInInspector]

    public TextMeshProUGUI currentElementDescription3_Text;
    [HideInInspector]

    public TextMeshProUGUI currentElementDescription4_Text;
    [HideInInspector]

    public TextMeshProUGUI currentElementName_Text;
    [HideInInspector]

    public TextMeshProUGUI currentElementSymbol_Text;

    //DISPLAYING CURRENT ELEMENT



    [HideInInspector]
    public GameObject gameWorld;//current level

    [HideInInspector]
    public GameManager gameManager;


    public PlayerControls2 playerControls;
    public GameObject labCanvas2D;
    public GraphicRaycaster labCanvas2DRayCaster;
    public GameObject addToBinderButton;

    public Tutorial tutorialScript;
    public GameObject effectsCam;
    public TextMeshProUGUI currentScoreDisplay;
    public GameObject blackFadeBackground;

    public GameObject colourStrip;
    public bool inInitialLoadScreen;
    public bool hintActive;
    public GameObject colourStripe;


    public Canvas currentCanvas;

    public void Awake()
    {
    }

    /// <summary>
    /// Start runs as a coroutine so it can wait between the two opening panels. GameObject.Find
    /// only returns active objects, so every named object here must be active in the scene at
    /// startup. Only effectsCam is null-checked before use.
    /// </summary>
    public IEnumerator Start()
    {
        audioManager = GameObject.Find("Audio Event Manager").GetComponent<PlayMakerFSM>();
        effectsCam = GameObject.Find("MenuEffectsCamera");
        colourStripe = GameObject.Find("ColourStripe");
        if(effectsCam) effectsCam.SetActive(false);
        blackFadeBackground = GameObject.Find("Panel_JustBlack");
        labCanvas2D = GameObject.Find("Canvas_Laboratree");
        labCanvas2DRayCaster = labCanvas2D.GetComponent<GraphicRaycaster>();
        addToBinderButton = GameObject.Find("Button_AddToBinder");
        gameManager = gameObject.GetComponent<GameManager>();
        tutorialScript = gameObject.GetComponent<Tutorial>();
        // Focuses panels[2] first, then panels[3] half a second later. WaitForSeconds uses scaled
        // time, so this wait also depends on Time.timeScale.
        FocusOnPanel(panels[2]);

        inInitialLoadScreen = true;
        yield return new WaitForSeconds(0.5f);
        FocusOnPanel(panels[3]);

    }




    public void Update()
    {
    }





    /// <summary>
    /// Sets the one-shot flag so that the next arrival at Panel_PeriodicTable does not call
    /// SaveSystem.Save.
    /// </summary>
    public void PreventSave()
    {
        print("save/load - preventing save!!");
        doNotSave = true;

    }





    /// <summary>
    /// Negative scores are clamped to 0 in GameManager itself, not just in the display. For
    /// example, -20 becomes 0 before "Score: 0" is written. ScoreText is looked up on every call,
    /// so it must be active.
    /// </summary>
    public void UpdateScoreDisplay()
    {
        if (gameManager.currentScore <= 0)
            gameManager.currentScore = 0;
        currentScoreDisplay = GameObject.Find("ScoreText").GetComponent<TextMeshProUGUI>();
        currentScoreDisplay.text = "Score: " + gameManager.currentScore;

    }

    /// <summary>
    /// Screen Space - Camera lets the effects camera render over the lab canvas. The overlay mode
    /// below turns that camera off again.
    /// </summary>
    public void SwitchToScreenSpaceCameraCanvas()
    {
        currentCanvas = labCanvas2D.GetComponent<Canvas>();
        currentCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        effectsCam.SetActive(true);
    }

    public void SwitchToScreenSpaceOverlayCanvas()
    {
        currentCanvas = labCanvas2D.GetComponent<Canvas>();
        currentCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        effectsCam.SetActive(false);

    }


    /// <summary>
    /// Panel switch. The old panel is restored and hidden, the new one is stretched to its anchors,
    /// and then name-specific setup runs.
    /// </summary>
    public void FocusOnPanel(GameObject panel)
    {
        if (panel.name == "Panel_GameWorldUI" || panel.name == "Panel_LoadScreen")
            UnPauseGame();

        // Must run before the new panel's offsets are captured. Otherwise, refocusing the panel
        // already in focus would capture its zeroed offsets, and its original position would be
        // lost.
        RepositionCurrentPanel();

        if (currentPanelInFocus)
            previousPanel = currentPanelInFocus;

        currentPanelInFocus = panel;
        panelRectTransform = currentPanelInFocus.GetComponent<RectTransform>();
        // Example: a panel parked off-screen with offsetMin (-800, 0) and offsetMax (-800, 0)
        // stores x = (-800, -800) and y = (0, 0). It is then set to (0, 0) on both corners, so it
        // fills its anchor rectangle.
        panelStartPosition_x = new Vector2(panelRectTransform.offsetMin.x, panelRectTransform.offsetMax.x);
        panelStartPosition_y = new Vector2(panelRectTransform.offsetMin.y, panelRectTransform.offsetMax.y);
        panelRectTransform.offsetMin = new Vector2(0, panelRectTransform.offsetMin.y);
        panelRectTransform.offsetMax = new Vector2(0, panelRectTransform.offsetMax.y);
        panelRectTransform.offsetMin = new Vector2(panelRectTransform.offsetMin.x, 0);
        panelRectTransform.offsetMax = new Vector2(panelRectTransform.offsetMax.x, 0);

        // HideAllPanels also hides the black background. The chosen panel is then activated before
        // the branches below, so GameObject.Find can reach its active children.
        HideAllPanels();
        panel.SetActive(true);


        if (panel.name == "Panel_GameWorldUI")
        {
            audioManager.Fsm.Event("Exit Lab");

			ShowGameWorld();
			UpdateScoreDisplay();
            playerControls = GameObject.Find("PlayerCharacter").GetComponent<PlayerControls2>();

            playerControls.repairing = false;

            TextMeshProUGUI drillTextLevel = GameObject.Find("TextDrillLevel").GetComponent<TextMeshProUGUI>();
            drillTextLevel.text = string.Empty + playerControls.currentDrillLevel;
            playerControls.StopMovementInputs();
            // Runs alongside the rest of this method and disables the lab entry collider for three
            // seconds, so re-entering the lab is blocked right after leaving it.
            StartCoroutine(ExitLab());

            labCanvas2DRayCaster.enabled = false;

            // Tutorial step 0 opens panels[12] on top, writes the first tutorial line and advances
            // to step 1. Step 5 hands control to the game world tutorial instead.
            if (tutorialScript.ftue_completed == false)
            {
                if (tutorialScript.ftue_currentStep == 0)
                {
                    StartCoroutine(FocusOnPanelAdditive(panels[12]));
                    TextMeshProUGUI tutorialText = GameObject.Find("Text_Tutorial").GetComponent<TextMeshProUGUI>();
                    tutorialText.text = string.Empty + Tutorial.ftue_String_01;
                    tutorialScript.ftue_currentStep++;
                }
                

                if (tutorialScript.ftue_currentStep == 5)
                    tutorialScript.GameWorldTutorial();
            }

		}
		else
		{
			// Every panel other than the game world UI hides the level and re-enables clicks on
			// the lab canvas.
			HideGameWorld();
			labCanvas2DRayCaster.enabled = true;

		}


        if (panel.name == "Panel_MainMenu")
        {
			UnPauseGame();
            audioManager.Fsm.Event("Exit Lab");

            StartCoroutine(gameManager.CalculateGameStats());

			TextMeshProUGUI startText = GameObject.Find("StartText").GetComponent<TextMeshProUGUI>();
			// The button reads "Continue" only when a saved "hasSaveData" key is present,
			// otherwise "Start".
			if (ES2.Exists("hasSaveData"))
				startText.text = "Continue";
            else
                startText.text = "Start"; 
		}

		if (panel.name == "Panel_PeriodicTable")
		{
			UnPauseGame();
            audioManager.Fsm.Event("Enter Lab");

            print("today - RESETTING POSITION");
			// playerControls is assigned only when Panel_GameWorldUI has been focused, so this
			// branch expects that to have happened at least once.
			playerControls.ResetPlayerToStartPosition();

            if (tutorialScript.ftue_completed == false)
            {

                if (tutorialScript.ftue_currentStep == 3)
                    tutorialScript.PtableTutorial();

                if (tutorialScript.ftue_currentStep == 6)
                    tutorialScript.BindingTutorial();
            }



            UpdateTableColors();

			TextMeshProUGUI drillTextLevel = GameObject.Find("Ptable_TextDrillLevel").GetComponent<TextMeshProUGUI>();
			drillTextLevel.text = string.Empty + playerControls.currentDrillLevel;

            // Auto-save happens only after the tutorial is complete. The flag reset after it means
            // a PreventSave call affects just this one visit.
            if (tutorialScript.ftue_completed == true)
            {
                tutorialScript.hydrogen_TutorialArrow.SetActive(false);
                tutorialScript.oxygen_TutorialArrow.SetActive(false);
                print("save/load - AUTO SAVING GAME !!");

                //auto save every time it hits the periodic table
                if (doNotSave == false)
                    gameManager.GetComponent<SaveSystem>().Save();

                doNotSave = false;
            }


        }


        if (panel.name == "Panel_LogBook")
        {
            print("today - updating drill level");
			TextMeshProUGUI drillTextLevel = GameObject.Find("Logbook_TextDrillLevel").GetComponent<TextMeshProUGUI>();
			drillTextLevel.text = string.Empty + playerControls.currentDrillLevel;

            // Tutorial step 7 triggers the drill increase tutorial when the logbook opens.
            if (tutorialScript.ftue_completed == false)
                if (tutorialScript.ftue_currentStep == 7)
                    tutorialScript.TutorialDrillIncrease();
        }



        if (panel.name == "Panel_Pause")
        {
            print("today - PAUSED");
            PauseGame();

        }
    }

    public void ConfirmDeleteProfile()
    {
        StartCoroutine(FocusOnPanelAdditive(panels[11]));
    }

    /// <summary>
    /// The collector is looked up when the coroutine starts. The truthiness check after the wait
    /// covers it being destroyed meanwhile. The three-second wait stalls while Time.timeScale is 0.
    /// </summary>
    public IEnumerator ExitLab()
    {
        BoxCollider labCollider = GameObject.Find("LabEntry").GetComponent<BoxCollider>();
        labCollider.enabled = false;
        yield return new WaitForSeconds(3);
        if (labCollider)
            labCollider.enabled = true;


    }

    /// <summary>
    /// Opens a panel over the current one without calling HideAllPanels or RepositionCurrentPanel.
    /// It overwrites panelStartPosition_x/y with this panel's offsets, so the underlying panel's
    /// originals are no longer kept here. Code before the first yield runs synchronously inside
    /// StartCoroutine, so callers can Find the panel's children right after starting it.
    /// </summary>
    public IEnumerator FocusOnPanelAdditive(GameObject panel)
    {
        labCanvas2DRayCaster.enabled = true;
        print("today - opening " + panel.name);
        panel.SetActive(true);
        previousPanel = currentPanelInFocus;
        currentPanelInFocus = panel;
        panelRectTransform = currentPanelInFocus.GetComponent<RectTransform>();
        panelStartPosition_x = new Vector2(panelRectTransform.offsetMin.x, panelRectTransform.offsetMax.x);
        panelStartPosition_y = new Vector2(panelRectTransform.offsetMin.y, panelRectTransform.offsetMax.y);
        panelRectTransform.offsetMin = new Vector2(0, panelRectTransform.offsetMin.y);
        panelRectTransform.offsetMax = new Vector2(0, panelRectTransform.offsetMax.y);
        panelRectTransform.offsetMin = new Vector2(panelRectTransform.offsetMin.x, 0);
        panelRectTransform.offsetMax = new Vector2(panelRectTransform.offsetMax.x, 0);

        // Every additive panel except Panel_Hint gets the dimming black background behind it.
        if (panel.name != "Panel_Hint")
            blackFadeBackground.SetActive(true);
        else
            preventSlideIn = true; 

        preventSlideIn = false;
        float tutorialButtonDelay = 0; 

        // In the game world, the info panel is filled at once and the game pauses 0.6 seconds
        // later. That wait runs on scaled time, which still advances here because the game is not
        // yet paused.
        if (panel.name == "Panel_ElementInfo")
        {
            PopulateInfoPanel(panel);
            if (isInGameWorld == true)
            {
                GameObject backButton = GameObject.Find("Button_Back");

                yield return new WaitForSeconds(0.6f);
                PauseGame();
            }
        }


        // Button_Next is found while still active, because GameObject.Find cannot see inactive
        // objects. It is then hidden and shown again after tutorialButtonDelay.
        if(panel.name == "Panel_Tutorial")
        {
            GameObject contButton = GameObject.Find("Button_Next");
            contButton.SetActive(false);
            
            if (gameManager.isDebugVersion == true)
                tutorialButtonDelay = 0;
            else
                tutorialButtonDelay = 0; 

            yield return new WaitForSeconds(tutorialButtonDelay);
            contButton.SetActive(true); 
        }


    }

    /// <summary>
    /// Uppercases only the first character with the current culture. For example, "noble gas"
    /// becomes "N" plus "oble gas", giving "Noble gas". An empty string throws at the index, and a
    /// null string throws too.
    /// </summary>
    public string ChangeFirstLetterToUpperCase(string oldString)
    {
        print("today - string is " + oldString);
        string firstLetterOnwards = oldString[0].ToString().ToUpper();
        oldString = oldString.Remove(0, 1);
        string newString = oldString.Insert(0, firstLetterOnwards);
        return newString;
    }


    /// <summary>
    /// An elementGroup string that matches none of the ten names leaves the stripe's colour
    /// unchanged.
    /// </summary>
    public void SetStripeColour()
    {
        string elementGroup = currentElementScript.elementGroup;
        if (elementGroup == "NonMetal") colourStripe.GetComponent<Image>().color = elementGroupColours[0];
        else if (elementGroup == "Alkali Metal") colourStripe.GetComponent<Image>().color = elementGroupColours[1];
        else if (elementGroup == "Alkaline Earth") colourStripe.GetComponent<Image>().color = elementGroupColours[2];
        else if (elementGroup == "Transition Metal") colourStripe.GetComponent<Image>().color = elementGroupColours[3];
        else if (elementGroup == "Basic Metal") colourStripe.GetComponent<Image>().color = elementGroupColours[4];
        else if (elementGroup == "Semi Metal") colourStripe.GetComponent<Image>().color = elementGroupColours[5];
        else if (elementGroup == "Halogen") colourStripe.GetComponent<Image>().color = elementGroupColours[6];
        else if (elementGroup == "Noble Gas") colourStripe.GetComponent<Image>().color = elementGroupColours[7];
        else if (elementGroup == "Lanthanide") colourStripe.GetComponent<Image>().color = elementGroupColours[8];
        else if (elementGroup == "Actinide") colourStripe.GetComponent<Image>().color = elementGroupColours[9];



    }

    /// <summary>
    /// Fills the element info panel from the currentElement fields and currentElementScript, then
    /// decides whether the add-to-binder button is shown. The panel's own children are found with
    /// Transform.Find, which also reaches inactive objects.
    /// </summary>
    public void PopulateInfoPanel(GameObject panel)
    {

        currentElementImage = panel.transform.Find("PanelBack01/Image_Element").GetComponent<Image>();
        print("today - loading element sprite resource " + currentElementName);
        // A sprite under Resources/ElementImages named after the element takes priority over the
        // category pictures.
        Sprite potentialSprite = (Sprite)Resources.Load("ElementImages/" + currentElementName, typeof(Sprite));


        if (potentialSprite)
            currentElementImage.sprite = potentialSprite;

        else
        {
            // Starts from the misc picture and then checks every category list in turn. Each loop
            // runs regardless of earlier matches, so a name in more than one list would end on the
            // last matching one.
            currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/misc", typeof(Sprite));

			for (int i = 0; i < skull_Array.Length; i++)
			{
				if (skull_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/skull", typeof(Sprite));
					break; 
				}
			}

			for (int i = 0; i < burns_Array.Length; i++)
			{
				if (burns_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/burns", typeof(Sprite));
					break;
				}
			}


			for (int i = 0; i < victorian_Array.Length; i++)
			{
				if (victorian_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/victorian", typeof(Sprite));
					break;
				}
			}

			for (int i = 0; i < silver_Array.Length; i++)
			{
				if (silver_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/silver", typeof(Sprite));
					break;
				}
			}

			for (int i = 0; i < alloy_Array.Length; i++)
			{
				if (alloy_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/alloy", typeof(Sprite));
					break;
				}
			}

			for (int i = 0; i < strong_Array.Length; i++)
			{
				if (strong_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/strong", typeof(Sprite));
					break;
				}
			}

			print("today - checking expensive elements now"); 
			for (int i = 0; i < expensive_Array.Length; i++)
			{
				print("today - list item:" +  expensive_Array[i] );

				if (expensive_Array[i] == currentElementName)
				{
					print("today - this element IS expensive");
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/expensive", typeof(Sprite));
					break;
				}

			}
			print("today - checked expensive elements now");

			for (int i = 0; i < ambulance_Array.Length; i++)
			{
				if (ambulance_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/ambalance", typeof(Sprite));
					break;
				}
			}

			for (int i = 0; i < explosive_Array.Length; i++)
			{
				if (explosive_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/explosive", typeof(Sprite));
					break;
				}
			}

			for (int i = 0; i < car_Array.Length; i++)
			{
				if (car_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/car", typeof(Sprite));
					break;
				}
			}

			for (int i = 0; i < radioactive_Array.Length; i++)
			{
				if (radioactive_Array[i] == currentElementName)
				{
					currentElementImage.sprite = (Sprite)Resources.Load("ElementImages/radioactive", typeof(Sprite));
					break;
				}
			}
		}

		 SetStripeColour();

        currentElementName_Text = panel.transform.Find("PanelBack01/Text_ElementName").GetComponent<TextMeshProUGUI>();
        currentElementSymbol_Text = panel.transform.Find("PanelBack01/Text_ElementSymbol").GetComponent<TextMeshProUGUI>();
        currentElementDescription0_Text = panel.transform.Find("PanelBack01/Text_ElementDescription0").GetComponent<TextMeshProUGUI>();
        currentElementDescription1_Text = panel.transform.Find("PanelBack01/Text_ElementDescription1").GetComponent<TextMeshProUGUI>();
        currentElementDescription2_Text = panel.transform.Find("PanelBack01/Text_ElementGroup").GetComponent<TextMeshProUGUI>();
        currentElementDescription3_Text = panel.transform.Find("PanelBack01/Text_ElementFact1").GetComponent<TextMeshProUGUI>();
        currentElementDescription4_Text = panel.transform.Find("PanelBack01/Text_ElementFact2").GetComponent<TextMeshProUGUI>();

        if (currentElementName_Text)
        {
            // Builds a title such as "8. Oxygen" from the atomic number and the name.
            currentElementName_Text.text = "" + currentElementScript.elementAtomicNumber + ". " + currentElementName;
            currentElementSymbol_Text.text = currentElementSymbol;


            currentElementDescription1_Text.text = currentElementDescription1;
            currentElementDescription0_Text.text = currentElementDescription0;
            print("today - ASSIGNING description 0/Description 0 is " + currentElementDescription0); 

            // The header text is written first and then re-read, so the capitalised version
            // replaces it.
            currentElementDescription1_Text.text = ChangeFirstLetterToUpperCase(currentElementDescription1_Text.text);


            print("today - ASSIGNING description 1/Header is " + currentElementDescription1);

            print("today - ASSIGNING description 2/Group is " + currentElementScript.elementGroup);
            // The field named for description 2 shows the element's group number, found under
            // Text_ElementGroup.
            currentElementDescription2_Text.text = currentElementScript.elementGroupNumber;

            currentElementDescription3_Text.text = currentElementScript.elementFact1;
            currentElementDescription4_Text.text = currentElementScript.elementFact2;


            currentElementStatusImage = GameObject.Find("Image_Status").GetComponent<Image>().sprite;
            // Collected state comes from GameManager's array indexed by atomic number, so that
            // array must be longer than the highest atomic number used.
            currentElementScript.isCollected = gameManager.collectedElements[currentElementScript.elementAtomicNumber];
           

            if (currentElementScript.isCollected == true)
            {
                currentElementStatusImage = currentElementStatusImages[1];
                GameObject.Find("Image_Status").GetComponent<Image>().sprite = currentElementStatusImages[1];

                if (tutorialScript.ftue_completed == false)
                {
                    // At tutorial step 7, the add-to-binder arrow points only at Oxygen or
                    // Hydrogen.
                    if (tutorialScript.ftue_currentStep == 7)
                    {
                        if (currentElementName == "Oxygen" || currentElementName == "Hydrogen")
                            tutorialScript.addToBinder_TutorialArrow.SetActive(true);
                        else
                            tutorialScript.addToBinder_TutorialArrow.SetActive(false);
                    }
                }

            }

            else
            {
                tutorialScript.addToBinder_TutorialArrow.SetActive(false);
                currentElementStatusImage = currentElementStatusImages[0];
                GameObject.Find("Image_Status").GetComponent<Image>().sprite = currentElementStatusImages[0];
                print("today - NEED!");
            }

            // The binder button stays hidden for uncollected elements, for elements already in the
            // binder, when the binder count is above 2, and in the game world. Otherwise it is
            // shown.
            if (currentElementScript.isCollected == false)
            {
                addToBinderButton.active = false;
                return;
            }

				// Binder slots may be null and are skipped. Membership is decided by matching
				// GameObject names with currentElement, not by reference.
				for (int i = 0; i < gameManager.elementsInBinder.Length; i++)
				{
					if (gameManager.elementsInBinder[i] == null)
					{
						continue;
					}

					print("today- element in binder is " + gameManager.elementsInBinder[i].gameObject.name);
					print("today - current element is " + currentElement.gameObject.name);

					if (gameManager.elementsInBinder[i].gameObject.name == currentElement.gameObject.name)
					{
						addToBinderButton.active = false;
						tutorialScript.addToBinder_TutorialArrow.SetActive(false);
						return;
					}
				}

				// Example: with 3 elements already in the binder, 3 > 2 hides the button, so at
				// most three can be added this way.
				if (gameManager.numberOfElementsInBinder > 2)
				{
					addToBinderButton.active = false;
					return;
				}
				else if (isInGameWorld == true)
					addToBinderButton.active = false;
				else
					addToBinderButton.active = true;
			
		}
	}

	public void PauseGame()
	{
		// A time scale of 0 stops scaled time, physics and every WaitForSeconds in this class
		// until UnPauseGame sets it back to 1.
		Time.timeScale = 0;
		isPaused = true;
        playerControls.repairing = false; 
	}

	public void UnPauseGame()
	{
		Time.timeScale = 1;
		isPaused = false;
        // playerControls may still be unassigned on early calls, such as from Start's first
        // FocusOnPanel. The d-pad, pause button and hint flag are only touched once it exists.
        if (playerControls)
        {
            playerControls.dpad.SetActive(true);
            playerControls.pauseButton.SetActive(true);
            hintActive = false;

        }
    }

    /// <summary>
    /// Does nothing before any panel has been focused. Otherwise it moves the last focused panel
    /// back to its stored offsets and deactivates it.
    /// </summary>
    public void RepositionCurrentPanel()
    {
        if (panelRectTransform == null)
            return;

        panelRectTransform.offsetMin = new Vector2(panelStartPosition_x.x, panelRectTransform.offsetMin.y);
        panelRectTransform.offsetMax = new Vector2(panelStartPosition_x.y, panelRectTransform.offsetMax.y);
        panelRectTransform.offsetMin = new Vector2(panelRectTransform.offsetMin.x, panelStartPosition_y.x);
        panelRectTransform.offsetMax = new Vector2(panelRectTransform.offsetMax.x, panelStartPosition_y.y);
        currentPanelInFocus.SetActive(false);
    }

    /// <summary>
    /// Every entry in panels must be assigned, or the loop throws on the first empty slot.
    /// </summary>
    public void HideAllPanels()
    {
        blackFadeBackground.SetActive(false);
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].SetActive(false);
        }

    }

    public void GameWorlLoaded()
    {
        print("save/load - game world loaded broadcast");
        print("save/load - game world is " + gameWorld.name);
    }

    public void HideGameWorld()
    {
        // Guarded because the level may not be loaded yet. ShowGameWorld has no such guard and
        // needs gameWorld set.
        if (gameWorld)
        {
            gameWorld.SetActive(false);
            isInGameWorld = false;

        }
    }

    public void ShowGameWorld()
    {
        print("save/load - showing game world");
        isInGameWorld = true;
        gameWorld.SetActive(true);

    }

    /// <summary>
    /// The clicked image is used only for the log line. Every click opens the same panel,
    /// panels[7], as an overlay.
    /// </summary>
    public void ClickedOnElement(Image objectPicked)
    {
        print("Clicked on element " + objectPicked.name);
        StartCoroutine(FocusOnPanelAdditive(panels[7]));
    }

    public void ActivateTouchPad()
    {
        print("Activating Touchpad ");
        touchPad.SetActive(true);
    }

    public void DeactivateTouchPad()
    {
        print("DeActivating Touchpad ");
        touchPad.SetActive(false);
    }

    /// <summary>
    /// Hides the panel without restoring its offsets. panelRectTransform still refers to it, so the
    /// next FocusOnPanel puts it back.
    /// </summary>
    public void CloseCurrentPanel()
    {
        currentPanelInFocus.SetActive(false);
        blackFadeBackground.SetActive(false); 
    }

    public void GoBackFromElementInfoPanel()
    {
        // An element reached from a pickup returns to panels[5] in the game world. Otherwise it
        // returns to panels[1] with doNotSave set, so that return skips one periodic-table
        // auto-save.
        if (currentElementScript.isAttachedToPickup)
        {
            FocusOnPanel(panels[5]);
            UnPauseGame();
			audioManager.Fsm.Event("Exit Lab");
            tutorialScript.CheckReturnToLabTutorial(); 

        }
		else
        {
            doNotSave = true; 
			FocusOnPanel(panels[1]);
        }

    }


    /// <summary>
    /// Walks only the direct children of Panel_Elements and skips children without an Element
    /// component. Collected elements get a green symbol and are flagged collected; the rest turn
    /// white without clearing isCollected. This reuses currentElementSymbol_Text, which afterwards
    /// points at the last cell's symbol until PopulateInfoPanel reassigns it.
    /// </summary>
    public void UpdateTableColors()
    {
        GameObject tabPanelElements = GameObject.Find("Panel_Elements");

        foreach (Transform currentElementPanel in tabPanelElements.transform)
        {
            Element currentElement = currentElementPanel.GetComponent<Element>();
            if (currentElement == null)
            {
            }
            else if (gameManager.collectedElements[currentElement.elementAtomicNumber] == true)
            {
                currentElementSymbol_Text = currentElementPanel.Find("Text_ElementSymbol").GetComponent<TextMeshProUGUI>();
                currentElement.isCollected = true;
                currentElementSymbol_Text.color = Color.green;
            }
            else
            {
                currentElementSymbol_Text = currentElementPanel.Find("Text_ElementSymbol").GetComponent<TextMeshProUGUI>();
                currentElementSymbol_Text.color = Color.white;
            }



        }
    }

    /// <summary>
    /// hintActive stops a second warning while one is showing or cooling down. UnPauseGame also
    /// clears it.
    /// </summary>
    public IEnumerator DrillRequirementWarning(int blockCollidedWithLevel)
    {
        if(hintActive)
        {
            yield break;
        }

        hintActive = true; 

        print("today - triggering BLOCK RESTRICTION warning pop up");
        StartCoroutine(FocusOnPanelAdditive(panels[8]));

        TextMeshProUGUI drillLevelText = GameObject.Find("Hint_TextDrillLevel").GetComponent<TextMeshProUGUI>();
        drillLevelText.text = string.Empty + playerControls.currentDrillLevel;

        drillLevelText.color = Color.green;

        TextMeshProUGUI hintText = GameObject.Find("Text_Hint").GetComponent<TextMeshProUGUI>();
        // TextMeshPro rich-text tags colour the numbers. With a required level of 3 and a current
        // level of 2, the text reads "Required drill level:" then a red 3, a line break, and
        // "Current drill level:" then a green 2.
        hintText.text = "Required drill level:" + "\t <color=red>" + blockCollidedWithLevel + "</color>" + " \n" + "Current drill level: <color=#168d09>" + "\t   " + playerControls.currentDrillLevel + "</color>";

        // The hint is hidden after 5 seconds, and the flag clears 2 seconds after that, so a new
        // warning can open about 7 seconds after the previous one. All of this is scaled time, so
        // it stalls while paused.
        yield return new WaitForSeconds(5);
        GameObject hintPanel = GameObject.Find("Panel_Hint");

        if (hintPanel)
            hintPanel.SetActive(false);

        yield return new WaitForSeconds(2);

        hintActive = false; 
    }


}
