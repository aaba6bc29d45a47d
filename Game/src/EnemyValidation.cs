/*
 * Shows or hides an enemy according to the player's drill level. Awake finds PlayerControls2 on
 * "PlayerCharacter" and the child "3D Lightning", then runs DisableEnemies once. That method
 * switches the particle emission of this object and the child, the renderer and the BoxCollider
 * together, so a hidden enemy also cannot be collided with.
 */
using UnityEngine;

[System.Serializable]
public class EnemyValidation : MonoBehaviour {
	
	public int levelRequirement;
	public PlayerControls2 playerControlsScript;
	public GameObject myChild;
	
	/// <summary>
	/// Default of 1; a value set in the inspector replaces it.
	/// </summary>
	public EnemyValidation() {
		levelRequirement = 1;
	}
	
	public virtual void DisableEnemies () {
		print("today - RUNNING DISABLE ENEMIES");
		print("today - starting enemy current drill level is " + playerControlsScript.currentDrillLevel + " This enemy is level " + levelRequirement);
		// Strictly less: drill level 2 against requirement 3 hides the enemy, while level 3 shows
		// it.
		if(playerControlsScript.currentDrillLevel < levelRequirement) {
			print("today -disabling enemy");
			gameObject.GetComponent<ParticleSystem>().enableEmission = false;
			gameObject.GetComponent<Renderer>().enabled = false;
			((BoxCollider) gameObject.GetComponent(typeof(BoxCollider))).enabled = false;
			myChild.GetComponent<ParticleSystem>().enableEmission = false;
		}
		
		else {
			print("today -enabling enemy");
			gameObject.GetComponent<ParticleSystem>().enableEmission = true;
			gameObject.GetComponent<Renderer>().enabled = true;
			((BoxCollider) gameObject.GetComponent(typeof(BoxCollider))).enabled = true;
			myChild.GetComponent<ParticleSystem>().enableEmission = true;
		}
	}
	
	void Awake () {
		playerControlsScript = (PlayerControls2) GameObject.Find("PlayerCharacter").GetComponent(typeof(PlayerControls2));
		myChild = gameObject.transform.FindChild("3D Lightning").gameObject;
		DisableEnemies();
	}
	
	// Use this for initialization
	public virtual void Start () {
	
	}
	
	// Update is called once per frame
	public virtual void Update () {
	
	}
	
	void OnBecameVisible() {
	}
		
	void OnBecameInvisible() {
	}
}
