/*
 * Saves and restores a player's progress with the ES2 save library. Start loads the high score,
 * waits until the front end reports its initial load screen, then either calls Load on an existing
 * save or replaces the loaded map with the default map data. Save writes one sequential file (tile
 * count, score, per-tile data, element flags and symbols, objective flags, drill level), and Load
 * reads the same values back in the same order, so the two methods must change together.
 * ResetProfileInit hides the dialog buttons and, in a later frame, ResetProfile reverts tutorial,
 * score, map, element, objective and player state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class SaveSystem : MonoBehaviour
{
	public bool forceNewProfileOnStart;

	public GameObject elementPickupPrefab;

	[HideInInspector]
	public GameObject mapObject;
	[HideInInspector]
	public Transform childObject;
	[HideInInspector]
	public string trimmedName;
	[HideInInspector]
	public string objectToInstance;
	[HideInInspector]
	public int numberOfTilePieces;

	[HideInInspector]
	public string fileName = "myPlayerSaveData1.bytes";

	public GameObject[] uniquePrefabsArray;

	[HideInInspector]
	public GameObject previousMapData;
	[HideInInspector]
	public GameObject elementPickupsParent;
	[HideInInspector]
	public int numberOfElementPickups;
	public RepTile_ES2_Saver_Script reptileSaveUtil;
	public GameManager gameManager;
	[HideInInspector]
	public int totalElements = 119;
	public PlayerControls2 playerControls;
	public GameObject mapParent;
	public Tutorial tutorialScript;
	public TMPro.TextMeshProUGUI msg_info;
	public TMPro.TextMeshProUGUI deleteProfileConfirmationText;
	public UnityEngine.UI.Image cancelButtonImage;
	public UnityEngine.UI.Image confirmButtonImage;

	public virtual void Awake ()
	{
		playerControls = (PlayerControls2) GameObject.Find ("PlayerCharacter").GetComponent (typeof(PlayerControls2));
		mapParent = GameObject.Find ("3D Game World Objects");
		tutorialScript = (Tutorial) this.gameObject.GetComponent (typeof(Tutorial));


	}

	public virtual IEnumerator Start (){
		// Load matches saved tile names against this array, so it must be filled before Load runs.
		CreatePrefabArrayFromFolder ();
		reptileSaveUtil = (RepTile_ES2_Saver_Script) GameObject.Find ("Reptile Save Utility").GetComponent (typeof(RepTile_ES2_Saver_Script));
		gameManager = (GameManager)this.gameObject.GetComponent (typeof(GameManager));
		if (ES2.Exists ("highScoreFile.txt?tag=highScore")) {

			gameManager.currentHighScore = ES2.Load<int> ("highScoreFile.txt?tag=highScore");
			print ("save/load - loading high score as " + gameManager.currentHighScore);

		} else {
			print ("save/load - high score does NOT EXIST!");
		}

		// Polls once per frame until the front end sets inInitialLoadScreen, so loading never
		// starts before that screen is up.
		while (!gameManager.frontEndManager.inInitialLoadScreen) {
			yield return null;
		}

		// forceNewProfileOnStart skips a valid save. The marker is then deleted below, so later
		// starts also get the default map until Save runs again.
		if (ES2.Exists ("hasSaveData") && forceNewProfileOnStart == false) {

			tutorialScript.drillTempWarningDone = ES2.Load<bool> ("highScoreFile.txt?tag=drillTempWarningDone");
			print ("save/load - save data already exists!! \n ATTEMPTING TO LOAD DATA!");
			tutorialScript.ftue_completed = true;
			Load ();
			yield break;

		}

		if (ES2.Exists ("hasSaveData")) {

			ES2.Delete ("hasSaveData");

		}

		print ("save/load - save data DOES NOT exist!! LOADING DEFAULT DATA");

		GameObject oldData = GameObject.Find ("Reptile Map (Loaded Data)");
		Destroy (oldData);
		reptileSaveUtil.LoadDefaultMapData ();



	}
		






	public virtual void ResetProfileInit(){
		print ("save/load - found msg info text1 ");
		deleteProfileConfirmationText.text = "Please hold on! Your World of Atoms is being rebuilt!";
		confirmButtonImage = (UnityEngine.UI.Image) GameObject.Find ("Button_Confirm").GetComponent (typeof(UnityEngine.UI.Image));
		cancelButtonImage = (UnityEngine.UI.Image) GameObject.Find ("Button_Cancel").GetComponent (typeof(UnityEngine.UI.Image));
		confirmButtonImage.enabled = false;
		cancelButtonImage.enabled = false;
		// ResetProfile runs 0.1 seconds later, so the rebuild message and hidden buttons are set
		// before the map is rebuilt.
		Invoke ("ResetProfile",0.1F);
	}
		
	public virtual void ResetProfile(){
		tutorialScript.ftue_completed = false;
		tutorialScript.drillTempWarningDone = false;
		tutorialScript.ftue_completed = false;
		tutorialScript.ftue_currentStep = 0;
		gameManager.currentScore = 0;
		print ("save/load - Loading default map data. Reverting to default layout");
		// Expects a child with exactly this name under mapParent, the root that Load creates.
		GameObject oldMapData = mapParent.transform.Find ("Reptile Map (Loaded Data)").gameObject;
		print ("save/load - olde data to be removed is " + oldMapData.name);
		Destroy (oldMapData);
		reptileSaveUtil.LoadDefaultMapData ();
		gameManager.collectedElements = new bool[119]; 
		gameManager.collectedElementsAsSymbols = new String[119]; 
		for (int i = 0; i < gameManager.objectives.Length; i++) {
			gameManager.objectives [i].objectiveCompleted = false;
		}
		playerControls.currentDrillLevel = 1;
		playerControls.gameObject.transform.position = playerControls.playerInitialPosition;
		playerControls.characterPivot.transform.localEulerAngles = playerControls.playerInitialRotation;
		playerControls.currentDrillTemperature = 0;
		// Without the marker, the next Start loads the default map instead of this file.
		ES2.Delete ("hasSaveData");
		StartCoroutine(gameManager.CalculateGameStats ());
		var mainMenuStartButtonText = (TMPro.TextMeshProUGUI)GameObject.Find ("StartText").GetComponent (typeof(TMPro.TextMeshProUGUI));
		if (mainMenuStartButtonText) {
			mainMenuStartButtonText.text = "Start";
		} 
		confirmButtonImage.enabled = true;
		cancelButtonImage.enabled = true;
		deleteProfileConfirmationText.text = "Are you sure that you want to reset your player profile? All progress will be lost.";
		gameManager.frontEndManager.currentPanelInFocus.SetActive (false);
		gameManager.frontEndManager.blackFadeBackground.SetActive (false);

	}
		




	public virtual void CreatePrefabArrayFromFolder (){
		// Every GameObject under a Resources/MapPieces folder becomes a candidate prefab for
		// Load's name lookup.
		UnityEngine.Object[] allMapPiecesFromResourcesMapPiecesFolder = UnityEngine.Resources.LoadAll("MapPieces", typeof(GameObject));
		uniquePrefabsArray = new GameObject[allMapPiecesFromResourcesMapPiecesFolder.Length];
		for (int i = 0; i < allMapPiecesFromResourcesMapPiecesFolder.Length; i++){
			uniquePrefabsArray[i] = (GameObject)allMapPiecesFromResourcesMapPiecesFolder[i];
		}
	}




	public virtual void Update (){
	}

	public virtual void Save (){
		// Uses >=, so an equal score still rewrites the same high score.
		if (gameManager.currentScore >= gameManager.currentHighScore) {
			gameManager.currentHighScore = gameManager.currentScore;
		}

		ES2.Save<int> (gameManager.currentHighScore, "highScoreFile.txt?tag=highScore");
		print ("save/load - SAVING HIGH SCORE as " + gameManager.currentHighScore);
		ES2.Save<int> (1, "hasSaveData");
		ES2.Save<bool> (tutorialScript.drillTempWarningDone, "highScoreFile.txt?tag=drillTempWarningDone");
		print ("Save/load  - Saving Map Data");

		mapObject = mapParent.transform.Find ("Reptile Map (Loaded Data)").gameObject;
		numberOfTilePieces = mapObject.transform.childCount;
		print ("Save/load  - Number of tile pieces to save is " + numberOfTilePieces);
		print ("Save/load  - Number of element pickups to save is " + numberOfElementPickups);
		// overwrite existing file if it already exists
		if (ES2.Exists (fileName)) {
			ES2.Delete (fileName);
		}

		ES2Writer writer = null;
		writer = ES2Writer.Create (fileName);
		//save number of tile pieces before we write other data, so we know how many tile pieces to write in save data
		writer.Write (numberOfTilePieces);
		print ("Save/load  - Saved number of tile pieces as " + numberOfTilePieces);
		writer.Write (gameManager.currentScore);
		print ("Save/load  - Saved current score as " + gameManager.currentScore);



		// Children are written in transform order, and Load instantiates them in that same order.
		for (var i = 0; i < numberOfTilePieces; i++) {

			//Find all tile pieces between this transform.
			childObject = mapObject.transform.GetChild (i);
			trimmedName = childObject.gameObject.name;//dynamically check what asset is here
			//remove clone since we will make a new one when we load, we don't want PIECENAME(Clone)(Clone)
			trimmedName = trimmedName.Replace ("(Clone)", string.Empty);
			writer.Write (trimmedName);

			//save the position and rotation
			writer.Write (childObject);
			// Only the y angle is stored separately. Load restores y alone and keeps the
			// instance's x and z.
			writer.Write (childObject.eulerAngles.y);
			var pickup = (Element)childObject.GetComponent (typeof(Element));
			// The atomic number follows the tile's rotation only for tiles carrying an Element.
			// Load reads it back only when the prefab it instantiates has an Element too.
			if (pickup != null) {
				writer.Write (pickup.elementAtomicNumber);
			}

		}

		for (int i = 0; i < totalElements; i++) {
			writer.Write (gameManager.collectedElements [i]);
			// A symbol is written only when present. Load reads one only when the flag is true, so
			// the stream stays aligned only while symbols exist exactly for collected elements.
			if (gameManager.collectedElementsAsSymbols [i] != null) {
				writer.Write (gameManager.collectedElementsAsSymbols [i]);
			}
		}


		// The count is not stored, so Load must see the same number of objectives.
		for (int i = 0; i < gameManager.objectives.Length; i++) {
			writer.Write (gameManager.objectives [i].objectiveCompleted);
		}
			
		print ("save/load saving drill level of " + playerControls.currentDrillLevel);
		writer.Write (playerControls.currentDrillLevel);
		writer.Save (false);
		writer.Dispose ();
		Debug.Log ("Save/load Saved data for " + mapObject.name + ". " + numberOfTilePieces + " tile pieces saved");
	}

	public virtual void Load (){
		print ("Save/load - Loading Map Data 1");

		ES2Reader reader = null;
		reader = ES2Reader.Create (fileName);
		
		print ("Save/load - Loading Map Data 2");

		var nextTilePieceType = 0;
		GameObject loadedTilePiece = null;
		print ("save/load - high score loaded is " + gameManager.currentHighScore);
		//reads the file for the number of tiles in the level, returns it, and puts it into an integer to adjust our loop
		//remeber to use the same syntax as writer example, but we're using reader now
		numberOfTilePieces = reader.Read<int> ();
		gameManager.currentScore = reader.Read<int> ();
		GameObject tilePiece = null;
		Transform tilePieceTransform = null;
		float yRotation = new float ();
		previousMapData = GameObject.Find ("Reptile Map (Loaded Data)");
		print ("save/load - destroying old map data");
		// Destroy takes effect at the end of the frame, so the old root can still exist briefly
		// next to the new root with the same name.
		Destroy (previousMapData);
		loadedTilePiece = new GameObject ();
		loadedTilePiece.name = "Reptile Map (Loaded Data)";



		print ("Save/load - Loading Map Data 2");

		for (var i = 0; i < numberOfTilePieces; i++) { //load the other tile pieces
			objectToInstance = reader.Read<string> ();
			// Save already strips "(Clone)", so this only matters for names stored without that
			// step.
			objectToInstance = objectToInstance.Replace ("(Clone)", string.Empty);//remove clone since we will make a new one when we load SHOULD BE VESTIGAL
			// The Transform comes back on a temporary GameObject, which is destroyed once its
			// position and scale have been copied.
			tilePieceTransform = reader.Read<Transform> ();
			yRotation = reader.Read<float> ();
			// Tiles are matched to prefabs by exact name, using the trimmed name stored by Save.
			// A tile with no matching prefab is left out.
			tilePiece = null;
			// Linear search by exact name. The first prefab with that name wins, and a tile with
			// no match is skipped.
			for (var j = 0; j < uniquePrefabsArray.Length; j++) {

				if (objectToInstance == uniquePrefabsArray [j].name) {
					
					// Uses localPosition from the temporary object. Since that object has no
					// parent here, this is also its world position.
					tilePiece = (GameObject)Instantiate (uniquePrefabsArray [j], tilePieceTransform.localPosition, Quaternion.identity);

					break;
				}
			}
			if (tilePiece == null) {
				GameObject.DestroyImmediate (tilePieceTransform.gameObject);
				continue;
			}
			var transform = tilePiece.transform;
			// With Quaternion.identity at spawn, x and z are 0, giving a pure y rotation such as
			// (0, 90, 0).
			transform.eulerAngles = new Vector3 (transform.eulerAngles.x, yRotation,transform.eulerAngles.z);
			tilePiece.transform.localScale = tilePieceTransform.localScale;



			//child the instantiated object to the loaded map
			tilePiece.transform.parent = loadedTilePiece.transform;

			var pickup = (Element)tilePiece.GetComponent (typeof(Element));
			if (pickup != null) {
				pickup.elementAtomicNumber = reader.Read<int> ();
			}
			GameObject.DestroyImmediate (tilePieceTransform.gameObject);
		}

		// For example, if element 5 was saved as collected, one bool and then its symbol string
		// are read for index 5.
		for (int i = 0; i < totalElements; i++) {
			gameManager.collectedElements [i] = reader.Read<bool> ();
			if (gameManager.collectedElements [i] == true) {
				gameManager.collectedElementsAsSymbols [i] = reader.Read<string> ();
			}
		}



		for (int i = 0; i < gameManager.objectives.Length; i++) {
			gameManager.objectives [i].objectiveCompleted = reader.Read<bool> ();
		}
		playerControls.currentDrillLevel = reader.Read<int> ();
		reader.Dispose ();
		// The new root is placed under mapParent only after all tiles are attached, which is where
		// Save and ResetProfile look for it.
		loadedTilePiece.transform.parent = mapParent.transform;
		Debug.Log ("Save/load -Loaded data");

	}
}
