using System.Collections;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves the character one tile, one world unit, per step and tracks drill heat, cooling and death.
/// Moves are refused from outside through movingAllowed, which PlayerForwardDetector sets again
/// every frame.
/// </summary>
[Serializable]
public class PlayerControls2 : MonoBehaviour
{
    /// <summary>
    /// These are static, so every instance shares them and other scripts read them through the
    /// class. At 12 units per second a tile takes about 0.08 s.
    /// </summary>
    [NonSerialized]
    public static float moveSpeed = 12f;
    public int currentDrillLevel = 1;
    [NonSerialized]
    public static float repairTime = 0.25f;
    /// <summary>
    /// Heat in whole steps, shown as ten times the value, so 7 reads as 70°C. The trigger handlers
    /// keep it between 0 and drillMaxRange.
    /// </summary>
    public int currentDrillTemperature;
    /// <summary>
    /// The detector's heat check reads this through the class, so a change from super mode applies
    /// there too.
    /// </summary>
    [NonSerialized]
    public static int drillMaxRange = 50;
    public GameObject repairEffect; //Particle effect to played when player is repairing
    public GameManager gameManager;
    public FrontEndManager frontEndManager;
    public GameObject dpad;
    public GameObject pauseButton;
    public PlayMakerFSM audioManager;
    public bool movingAllowed = true;

    public bool repairing = false; //Temporary lock movement state when repairing, so that the player can't resume movement right after repairing

    [HideInInspector]
    public Vector3 startPos;

    //Death by fire effect
    public GameObject deathByFireEffect;


    // Use this for initialization
    public void Awake()
    {
        dpad = GameObject.Find("DPad Controller");
        pauseButton = GameObject.Find("Button_Pause");
        movingAllowed = true;
        // Every lookup goes by scene object name. CharacterPivot has to be found before its
        // rotation is stored on the next lines.
        characterPivot = GameObject.Find("CharacterPivot");
        playerInitialPosition = this.gameObject.transform.localPosition;
        playerInitialRotation = characterPivot.transform.localEulerAngles;
        myForwardDetector = GameObject.Find("ForwardDetector");
        myTempText = (TextMeshProUGUI)GameObject.Find("TemperatureText").GetComponent(typeof(TextMeshProUGUI));
        gameManager = (GameManager)GameObject.Find("Game Manager").GetComponent(typeof(GameManager));
        audioManager = (PlayMakerFSM)GameObject.Find("Audio Event Manager").GetComponent(typeof(PlayMakerFSM));
        // FrontEndManager is taken from the Game Manager object, so that lookup has to come first.
        frontEndManager = (FrontEndManager)gameManager.GetComponent(typeof(FrontEndManager));
    }

    public void Update()
    {

        if (myTempText)
            myTempText.text = 10 * currentDrillTemperature + "°C";
        UpdateMovement();
    }

    //Item movement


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
    public Vector3 endpos;
    public Vector3 startpos;
    public bool moving = false;
    public bool lockInput = false;
    public bool moveUp = false;
    public bool moveDown = false;
    public bool moveLeft = false;
    public bool moveRight = false;

    public bool inLab;
    public void Start()
    {
        endpos = this.transform.position;
        startpos = this.transform.position;
    }



    public void OnEnable()
    {
        StopMovementInputs();
        endpos = this.transform.position;
        startpos = this.transform.position;
    }

    public void UpdateMovement()
    {
        // Set when a move is refused. Only DpadFingerUp and ResetPlayerToStartPosition clear it,
        // so nothing moves until then.
        if (lockInput)
        {
            return;
        }
        //non-blocking movement
        if (!movingAllowed)
        {
            // Snap back to the tile the step began on, so a refused move never leaves the
            // character between tiles.
            this.transform.position = startpos;
            endpos = startpos;
            StopMovementInputs();
            lockInput = true;
            return;
        }



        if (moving)
        {
            // The exact comparison works because MoveTowards returns the target itself once it is
            // within one step. Clearing the pad flags here makes one press move one tile.
            if (this.transform.position == endpos)
            {
                moving = false;
                StopMovementInputs();
                // The tile reached is where a later refusal snaps back to.
                startpos = endpos;
            }
        }

        //PC controls
        if (!moving && Input.GetKey(KeyCode.W) || (!moving && moveUp))
        {
            moving = true;
            // startpos keeps the tile to fall back to if this step is refused.
            endpos = this.transform.position + Vector3.forward;
            startpos = this.transform.position;
        }

        // Each test needs !moving, so at most one direction starts per frame, in the order up,
        // down, left, right.
        if (!moving && Input.GetKey(KeyCode.S) || (!moving && moveDown))
        {
            moving = true;
            endpos = this.transform.position + Vector3.back;
            startpos = this.transform.position;
        }

        if (!moving && Input.GetKey(KeyCode.A) || (!moving && moveLeft))
        {
            moving = true;
            endpos = this.transform.position + Vector3.left;
            startpos = this.transform.position;
        }

        if (!moving && Input.GetKey(KeyCode.D) || (!moving && moveRight))
        {
            moving = true;
            endpos = this.transform.position + Vector3.right;
            startpos = this.transform.position;
        }

        // At 60 fps the step is 12/60 = 0.2 units, so a tile takes five frames. When idle the
        // target equals the position and nothing changes.
        this.transform.position = Vector3.MoveTowards(
            this.transform.position,
            endpos,
            Time.deltaTime * moveSpeed
        );




    }


    //DPAD control functions

    public void DpadFingerUp()
    {
        lockInput = false;
    }

    /// <summary>
    /// Pad handlers only raise a flag for UpdateMovement and turn the pivot about z: up 180, down
    /// 0, left 90, right 270. Keyboard moves do not turn it.
    /// </summary>
    public void MoveUp()
    {
        moveUp = true;
        // This is a quick and dirty fix. The actual fix would be having the player not start
        // with the wrong rotation and be forced to turn around in a very dunb way
        Vector3 angles = characterPivot.transform.localEulerAngles;
        angles.z = 180;
        characterPivot.transform.localEulerAngles = angles;
    }


    public void MoveDown()
    {
        moveDown = true;
        // This is a quick and dirty fix. The actual fix would be having the player not start
        // with the wrong rotation and be forced to turn around in a very dunb way
        Vector3 angles = characterPivot.transform.localEulerAngles;
        angles.z = 0;
        characterPivot.transform.localEulerAngles = angles;
    }

    public void MoveLeft()
    {
        moveLeft = true;
        // This is a quick and dirty fix. The actual fix would be having the player not start
        // with the wrong rotation and be forced to turn around in a very dunb way
        Vector3 angles = characterPivot.transform.localEulerAngles;
        angles.z = 90;
        characterPivot.transform.localEulerAngles = angles;
    }

    public void MoveRight()
    {
        moveRight = true;
        // This is a quick and dirty fix. The actual fix would be having the player not start
        // with the wrong rotation and be forced to turn around in a very dunb way
        Vector3 angles = characterPivot.transform.localEulerAngles;
        angles.z = 270;
        characterPivot.transform.localEulerAngles = angles;
    }

    public void ToggleSuperMode()
    {
        TextMeshProUGUI superModeText = (TextMeshProUGUI)GameObject.Find("SuperModeText").GetComponent(typeof(TextMeshProUGUI));
        if (!supermode)
        {
            // The old values are saved only when switching on. Switching off restores whatever was
            // last saved.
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

    public int oldDrillMaxRange;
    public int oldCurrentDrillLevel;
    public bool doingDeath;

    /// <summary>
    /// Unity runs this handler as a coroutine. Heat rises on every block entered, even one the
    /// drill level cannot cut, and stops at drillMaxRange.
    /// </summary>
    public IEnumerator OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Block")
        {
            blockComponent = (Block)col.gameObject.GetComponent(typeof(Block));
            GameObject effect = null;
            if (blockComponent.destroyedEffect)
                effect = (GameObject)Instantiate(blockComponent.destroyedEffect, col.gameObject.transform.position, Quaternion.identity);

            if (currentDrillTemperature < drillMaxRange)
                currentDrillTemperature++;
            // A block that is not drilled shows no effect.
            if (blockComponent.drillLevelReq > currentDrillLevel)
            {
                Destroy(effect);
                yield break;
            }


            //Prevent drilling when temp is too high. Although checking this in such a hacky manner is a poor substitute for proper flow control
            if (currentDrillTemperature >= drillMaxRange)
            {
                Destroy(effect);
                yield break;
            }

            // Reached only if the drill level is enough and heat is still under the cap after this
            // entry. With the cap of 50, a block entered at 49 heats to 50 and is not drilled.
            audioManager.Fsm.Event("Drill");

            StartCoroutine(blockComponent.Drill());
            yield return new WaitForSeconds(1f);
            Destroy(effect);
        }


    }

    public void OnTriggerExit(Collider col)
    {

        // Leaving any trigger clears inLab.
        inLab = false;
    }

    public IEnumerator OnTriggerStay(Collider col)
    {
        // Stay fires every physics step. The flag keeps one cooling pass from overlapping the
        // last.
        if (repairing)
            yield break;
        if (col && col.gameObject.tag == "Repair Zone")
        {
            // Heat never drops below 0.
            if (currentDrillTemperature > 0)
            {
                audioManager.Fsm.Event("Repair");

                GameObject repairEffect_GO = (GameObject)Instantiate(repairEffect, this.gameObject.transform.position, Quaternion.identity);
                repairEffect_GO.transform.parent = this.gameObject.transform;

                repairing = true;
                // In a physics callback Time.deltaTime is the fixed step. With a 0.02 s step the
                // wait is 0.25 × 0.02 = 0.005 s per point.
                yield return new WaitForSeconds(repairTime * Time.deltaTime);
                currentDrillTemperature--;
                Destroy(repairEffect_GO);
                repairing = false;
            }
        }

    }

    /// <summary>
    /// Undoes DoDeathEffect: position, facing, body colour and the hidden controls. movingAllowed
    /// is left alone; the detector's Update restores it.
    /// </summary>
    public void ResetPlayerToStartPosition()
    {
        lockInput = false;
        this.gameObject.transform.localPosition = playerInitialPosition;
        characterPivot.transform.localEulerAngles = playerInitialRotation;
        StopMovementInputs();
        print("controls - reset player position");
        // Both targets move to the reset spot, or UpdateMovement would carry the player back
        // toward the old tile.
        endpos = this.transform.position;
        startpos = this.transform.position;
        GameObject player = GameObject.Find("Albert01_Body");
        if (player)
        {
            foreach (Transform child in player.transform)
            {
                // The Eye keeps its colour, as in the death effect.
                if (child.name == "Eye")
                {
                    continue;
                }
                Material matToChange = child.GetComponent<Renderer>().material;
                if (matToChange)
                    matToChange.color = Color.white;
            }
        }
        dpad.SetActive(true);
        pauseButton.SetActive(true);
    }

    /// <summary>
    /// Only the pad flags. Keys are read live each frame.
    /// </summary>
    public void StopMovementInputs()
    {
        moveUp = false;
        moveDown = false;
        moveLeft = false;
        moveRight = false;
    }


    /// <summary>
    /// Hides the controls and freezes movement, blackens the body for two seconds, then resets and
    /// takes 100 points.
    /// </summary>
    public IEnumerator DoDeathEffect()
    {
        audioManager.Fsm.Event("Die");
        dpad.SetActive(false);
        pauseButton.SetActive(false);
        moving = false;
        movingAllowed = false;
        StopMovementInputs();
        GameObject deathEffect_GO = (GameObject)Instantiate(deathByFireEffect, this.gameObject.transform.position, Quaternion.identity);
        deathEffect_GO.transform.parent = this.gameObject.transform;

        // Unlike the reset, this expects Albert01_Body to exist.
        GameObject body = GameObject.Find("Albert01_Body");
        foreach (Transform child in body.transform)
        {
            if (child.name == "Eye")
            {
                continue;
            }
            Material matToChange = child.GetComponent<Renderer>().material;
            if (matToChange)
                matToChange.color = Color.black;
        }

        yield return new WaitForSeconds(2f);
        // The reset comes before the penalty. The score has no floor and can go below zero.
        ResetPlayerToStartPosition();

        //Punish for death

        gameManager.currentScore = gameManager.currentScore - 100;
        frontEndManager.UpdateScoreDisplay();


    }
}
