/*
 * Resizes the temperature bar each frame so its height follows the player's drill temperature,
 * with the bar's starting height standing for PlayerControls2.drillMaxRange.
 */
using UnityEngine;

[System.Serializable]
public class GameWorldHudManager : MonoBehaviour
{
	public PlayerControls2 playerScript;
	
	public RectTransform temperatureBarRect;
	public float temperatureBar_StartYSize;
	
	public float temperaturePoint;
	
	public virtual void Start()
	{
		playerScript = (PlayerControls2)GameObject.Find("PlayerCharacter").GetComponent(typeof(PlayerControls2));
		
		temperatureBarRect = (RectTransform)GameObject.Find("TemperatureBar").GetComponent(typeof(RectTransform));
		
		temperatureBar_StartYSize = temperatureBarRect.sizeDelta.y;
		
		// Height per temperature unit: a bar 200 high with a range of 100 gives 2, so a
		// temperature of 40 draws the bar 80 high.
		temperaturePoint = temperatureBar_StartYSize/PlayerControls2.drillMaxRange;
	}
	
	public virtual void Update()
	{
		UpdateTemperatureBar();
	}
	
	public virtual void UpdateTemperatureBar ()
	{
		float currentDrillPos = playerScript.currentDrillTemperature * temperaturePoint;
		temperatureBarRect.sizeDelta = new Vector2(temperatureBarRect.sizeDelta.x, currentDrillPos);
	}
}
