/*
 * Moves a player one grid unit at a time and tracks a drill temperature. Each of the four move
 * coroutines turns the character pivot, waits briefly, then slides the object one unit along x or
 * z, and the shared isMoving flag allows only one step at a time. Entering a block trigger heats
 * the drill and may drill the block, while staying in a repair zone cools it one point per pass.
 * Super mode saves the drill range and level and restores them when it is switched off. Awake must
 * run first, because it finds the scene objects by name and records the start pose that the reset
 * and death coroutines return to.
 */
using System.Collections.Generic;
using System.Collections;
using System.Runtime;
using Boo.Lang.Runtime;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class PlayerControls : MonoBehaviour
{
	public int currentDrillLevel = 1;
	public float moveSpeed;
	public float moveSpeed_right;
	public float moveSpeed_left;
	public float moveSpeed_up;
	public float moveSpeed_down;
	public float repairTime = 0.05f;
	public int drillMaxRange;
	public bool repairing;
	public bool movingAllowed = true;
	public int currentDrillTemperature;
	public GameObject repairEffect;
	public GameManager gameManager;
	public FrontEndManager frontEndManager;
	public bool isMoving;
	[HideInInspector]
	public Vector3 startPos;
	[HideInInspector]
	public GameObject characterPivot;
	[HideInInspector]
	public Block blockComponent;
	[HideInInspector]
	public GameObject myForwardDetector;
	[HideInInspector]
	public TextMeshProUGUI myTempText;
	[HideInInspector]
	public TextMeshProUGUI DebugText1;
	public bool supermode;
	public Vector3 playerInitialRotation;
	public Vector3 playerInitialPosition;
	public bool inLab;
	public int oldDrillMaxRange;
	public int oldCurrentDrillLevel;
	[HideInInspector]
	public float rotDelay = 0.01f;
	public float rotspeed = 5f;
	public bool resetGridPosition;
	/// <summary>
	/// The scene objects are found by name, so a missing or renamed object makes the next member
	/// access throw. The four direction speeds are copied from moveSpeed only here, so changing
	/// moveSpeed after Awake has no effect on movement.
	/// </summary>
	public virtual void Awake()
	{
		movingAllowed = true;
		characterPivot = GameObject.Find("CharacterPivot");
		playerInitialPosition = this.gameObject.transform.localPosition;
		playerInitialRotation = characterPivot.transform.localEulerAngles;
		myForwardDetector = GameObject.Find("ForwardDetector");
		myTempText = (TextMeshProUGUI)GameObject.Find("TemperatureText").GetComponent(typeof(TextMeshProUGUI));
		gameManager = (GameManager)GameObject.Find("Game Manager").GetComponent(typeof(GameManager));
		frontEndManager = (FrontEndManager)gameManager.GetComponent(typeof(FrontEndManager));
		moveSpeed_right = moveSpeed;
		moveSpeed_left = moveSpeed;
		moveSpeed_up = moveSpeed;
		moveSpeed_down = moveSpeed;
	}
	
	public virtual void Update()
	{
		// The display is ten times the stored value, so a temperature of 3 shows as "30°C".
		if (myTempText) myTempText.text = 10 * currentDrillTemperature + "°C";
	}
	
	/// <summary>
	/// SuperModeText is looked up on every call. The saved values are captured only when super mode
	/// turns on, so any change to range or level made while it is on is lost when it turns off.
	/// </summary>
	public virtual void ToggleSuperMode()
	{
		TextMeshProUGUI superModeText = (TextMeshProUGUI)GameObject.Find("SuperModeText").GetComponent(typeof(TextMeshProUGUI));
		if (!supermode)
		{
			oldDrillMaxRange = drillMaxRange;
			oldCurrentDrillLevel = currentDrillLevel;
			print("today - super mode TRUE. Storing old drill level as " + oldCurrentDrillLevel);
			supermode = true;
			drillMaxRange = 999999;
			currentDrillLevel = 10;
			superModeText.text = "Super Mode is ON";
			print("today - super mode TRUE. Drill level is " + currentDrillLevel);
		}
		else
		{
			supermode = false;
			drillMaxRange = oldDrillMaxRange;
			currentDrillLevel = oldCurrentDrillLevel;
			superModeText.text = "Super Mode is OFF";
			print("today - super mode FALSE. Drill level is " + currentDrillLevel);
		}
	}
	
	/// <summary>
	/// Unity runs this trigger message as a coroutine. The effect is spawned and the temperature
	/// raised before the level check, so a block the drill cannot break still heats it. The
	/// temperature stops at drillMaxRange: with a range of 5 it stays at 5.
	/// </summary>
	public virtual IEnumerator OnTriggerEnter(Collider col)
	{
		GameObject effect = null;
		if (col.gameObject.tag == "Block")
		{
			blockComponent = (Block)col.gameObject.GetComponent(typeof(Block));
			if (blockComponent.destroyedEffect) effect = (GameObject)Instantiate(blockComponent.destroyedEffect, col.gameObject.transform.position, Quaternion.identity);
			if (currentDrillTemperature < drillMaxRange) currentDrillTemperature++;
			// Blocks that need a higher drill level than the current one are not drilled, and
			// show no effect.
			if (blockComponent.drillLevelReq > currentDrillLevel) { Destroy(effect); yield break; }
			// The block's Drill coroutine runs on this component, while the hit effect is left
			// alive for one second before it is removed.
			StartCoroutine_Auto(blockComponent.Drill());
			yield return new WaitForSeconds(1);
			Destroy(effect);
		}
	}
	
	public virtual void OnTriggerExit(Collider col)
	{
		// inLab is cleared when the player leaves any trigger, not only a particular zone.
		inLab = false;
		if (col && col.gameObject.tag == "Repair Zone") repairing = false;
	}
	
	/// <summary>
	/// Unity sends this message every physics step while the player is inside a trigger. The
	/// repairing flag stops a second cooling pass from starting while one is pending, so each pass
	/// removes exactly one point.
	/// </summary>
	public virtual IEnumerator OnTriggerStay(Collider col)
	{
		if (repairing) yield break;
		if (col && col.gameObject.tag == "Repair Zone" && currentDrillTemperature > 0)
		{
			GameObject repairEffect_GO = (GameObject)Instantiate(repairEffect, this.gameObject.transform.position, Quaternion.identity);
			repairEffect_GO.transform.parent = this.gameObject.transform;
			repairing = true;
			// The wait is scaled by the frame time. With repairTime 0.05 and a 60 fps frame (about
			// 0.0167 s) it is under a millisecond, so each pass ends within about a frame.
			yield return new WaitForSeconds(repairTime * Time.deltaTime);
			currentDrillTemperature--;
			Destroy(repairEffect_GO);
			repairing = false;
		}
	}
	
	/// <summary>
	/// The pivot turns to face right even when the step is then refused, because movingAllowed or
	/// isMoving is only checked after the rotation delay.
	/// </summary>
	public virtual IEnumerator MoveRight()
	{
		Vector3 pivotAngles = characterPivot.transform.localEulerAngles;
		pivotAngles.z = 270;
		characterPivot.transform.localEulerAngles = pivotAngles;
		yield return new WaitForSeconds(rotDelay);
		if (!movingAllowed) yield break;
		if (isMoving) yield break;
		isMoving = true;
		startPos = this.gameObject.transform.localPosition;
		// Each frame adds moveSpeed_right times deltaTime, and an overshoot is snapped back to
		// exactly one unit. For example, speed 4 at deltaTime 0.02 moves 0.08 per frame, so the
		// 13th frame reaches 1.04 and is clamped to 1.0.
		while (this.gameObject.transform.localPosition.x < startPos.x + 1)
		{
			Vector3 stepPosition = this.gameObject.transform.localPosition;
			stepPosition.x = this.gameObject.transform.localPosition.x + moveSpeed_right * Time.deltaTime;
			this.gameObject.transform.localPosition = stepPosition;
			if (this.gameObject.transform.localPosition.x > startPos.x + 1)
			{
				Vector3 clampedPosition = this.gameObject.transform.localPosition;
				clampedPosition.x = startPos.x + 1;
				this.gameObject.transform.localPosition = clampedPosition;
				break;
			}
			yield return null;
		}
		isMoving = false;
	}
	
	/// <summary>
	/// Mirrors MoveRight with the pivot at 90 and the step taken toward negative x.
	/// </summary>
	public virtual IEnumerator MoveLeft()
	{
		Vector3 pivotAngles = characterPivot.transform.localEulerAngles;
		pivotAngles.z = 90;
		characterPivot.transform.localEulerAngles = pivotAngles;
		yield return new WaitForSeconds(rotDelay);
		if (!movingAllowed) yield break;
		if (isMoving) yield break;
		isMoving = true;
		startPos = this.gameObject.transform.localPosition;
		while (this.gameObject.transform.localPosition.x > startPos.x - 1)
		{
			Vector3 stepPosition = this.gameObject.transform.localPosition;
			stepPosition.x = this.gameObject.transform.localPosition.x - moveSpeed_left * Time.deltaTime;
			this.gameObject.transform.localPosition = stepPosition;
			if (this.gameObject.transform.localPosition.x < startPos.x - 1)
			{
				Vector3 clampedPosition = this.gameObject.transform.localPosition;
				clampedPosition.x = startPos.x - 1;
				this.gameObject.transform.localPosition = clampedPosition;
				break;
			}
			yield return null;
		}
		isMoving = false;
	}
	
	/// <summary>
	/// Mirrors MoveRight with the pivot at 180 and the step taken along positive z.
	/// </summary>
	public virtual IEnumerator MoveUp()
	{
		Vector3 pivotAngles = characterPivot.transform.localEulerAngles;
		pivotAngles.z = 180;
		characterPivot.transform.localEulerAngles = pivotAngles;
		yield return new WaitForSeconds(rotDelay);
		if (!movingAllowed) yield break;
		if (isMoving) yield break;
		isMoving = true;
		startPos = this.gameObject.transform.localPosition;
		while (this.gameObject.transform.localPosition.z < startPos.z + 1)
		{
			Vector3 stepPosition = this.gameObject.transform.localPosition;
			stepPosition.z = this.gameObject.transform.localPosition.z + moveSpeed_up * Time.deltaTime;
			this.gameObject.transform.localPosition = stepPosition;
			if (this.gameObject.transform.localPosition.z > startPos.z + 1)
			{
				Vector3 clampedPosition = this.gameObject.transform.localPosition;
				clampedPosition.z = startPos.z + 1;
				this.gameObject.transform.localPosition = clampedPosition;
				break;
			}
			yield return null;
		}
		isMoving = false;
	}
	
	/// <summary>
	/// Mirrors MoveRight with the pivot at 0 and the step taken toward negative z.
	/// </summary>
	public virtual IEnumerator MoveDown()
	{
		Vector3 pivotAngles = characterPivot.transform.localEulerAngles;
		pivotAngles.z = 0;
		characterPivot.transform.localEulerAngles = pivotAngles;
		yield return new WaitForSeconds(rotDelay);
		if (!movingAllowed) yield break;
		if (isMoving) yield break;
		isMoving = true;
		startPos = this.gameObject.transform.localPosition;
		while (this.gameObject.transform.localPosition.z > startPos.z - 1)
		{
			Vector3 stepPosition = this.gameObject.transform.localPosition;
			stepPosition.z = this.gameObject.transform.localPosition.z - moveSpeed_down * Time.deltaTime;
			this.gameObject.transform.localPosition = stepPosition;
			if (this.gameObject.transform.localPosition.z < startPos.z - 1)
			{
				Vector3 clampedPosition = this.gameObject.transform.localPosition;
				clampedPosition.z = startPos.z - 1;
				this.gameObject.transform.localPosition = clampedPosition;
				break;
			}
			yield return null;
		}
		isMoving = false;
	}
	
	/// <summary>
	/// Restores the pose recorded in Awake and clears both movement flags, so a step can start
	/// right away.
	/// </summary>
	public virtual void ResetPlayerToStartPosition()
	{
		this.gameObject.transform.localPosition = playerInitialPosition;
		characterPivot.transform.localEulerAngles = playerInitialRotation;
		isMoving = false;
		movingAllowed = true;
	}
	
	/// <summary>
	/// Movement is blocked for two seconds, then the player is reset and the score drops by 100.
	/// Nothing in this class sets resetGridPosition back to false.
	/// </summary>
	public virtual IEnumerator DoDeathEffect()
	{
		resetGridPosition = true;
		isMoving = false;
		movingAllowed = false;
		yield return new WaitForSeconds(2);
		ResetPlayerToStartPosition();
		gameManager.currentScore = gameManager.currentScore - 100;
		frontEndManager.UpdateScoreDisplay();
	}
}
