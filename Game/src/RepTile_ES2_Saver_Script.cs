using UnityEngine;
using RepTile;

/// <summary>
/// On "Reptile Save Utility": builds the playable map from the level laid out in the scene's
/// RepTile map, and hands the world root to the front end.
/// </summary>
[System.Serializable]
public class RepTile_ES2_Saver_Script : MonoBehaviour {
	
	public Map reptileMap;
	public GameObject mapParent;
	
	public virtual void Awake () {
		mapParent = GameObject.Find("3D Game World Objects");
		FrontEndManager frontEndManager = (FrontEndManager) GameObject.Find("Game Manager").GetComponent(typeof(FrontEndManager));
		frontEndManager.gameWorld = mapParent;
		frontEndManager.SendMessage("GameWorlLoaded");
	}
	
	/// <summary>
	/// Copies each tile's object of the RepTile map into "Reptile Map (Loaded Data)", keeping its
	/// name, place, rotation and scale, and hides the RepTile map.
	/// </summary>
	public virtual void LoadDefaultMapData () {
		GameObject loadedData = new GameObject("Reptile Map (Loaded Data)");
		
		foreach(Transform tile in reptileMap.transform) {
			GameObject copy = (GameObject) Instantiate(tile.gameObject, tile.position, tile.rotation);
			copy.name = tile.name;
			copy.transform.localScale = tile.lossyScale;
			copy.transform.parent = loadedData.transform;
		}
		
		loadedData.transform.parent = mapParent.transform;
		reptileMap.gameObject.SetActive(false);
		print("save/load - default map data loaded, " + loadedData.transform.childCount + " tile pieces");
	}
}
