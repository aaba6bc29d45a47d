/*
 * Watches what lies just ahead of the player and decides each frame whether the player may keep
 * moving. The trigger callbacks record the block being touched and any pending lab entry.
 * FixedUpdate clears the block flag each physics tick, and Update reads these flags to stop the
 * player, start the player controls' death coroutine, show drill warnings or open a front-end
 * panel. Movement is allowed again only when none of those cases hold.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerForwardDetector : MonoBehaviour
{
    public PlayerControls2 myPlayerControls;

    public bool collidingWithBlock;

    public Block blockCollidedWith;

    public bool enteringLab;

    public GameManager gameManager;

    public FrontEndManager frontEndManager;

    public PlayMakerFSM audioManager;

    // Use this for initialization
    public void Start()
    {
        gameManager = (GameManager)GameObject.Find("Game Manager").GetComponent(typeof(GameManager));
        frontEndManager = (FrontEndManager)gameManager.GetComponent(typeof(FrontEndManager));
        myPlayerControls = (PlayerControls2)GameObject.Find("PlayerCharacter").GetComponent(typeof(PlayerControls2));
        audioManager = (PlayMakerFSM)GameObject.Find("Audio Event Manager").GetComponent(typeof(PlayMakerFSM));
    }

    //Note that OnTriggerStay is also used, but not necessarily for blocks
    public void OnTriggerStay(Collider col)
    {
        if (col.gameObject.tag == "Block")
        {
            blockCollidedWith = (Block)col.gameObject.GetComponent(typeof(Block));
            collidingWithBlock = true;
        }

        if (col.gameObject.tag == "Lab Entry")
        {
            // A lab entry counts only once the player has come to rest on the tile with no dpad
            // direction pending, so walking through the trigger mid-step does nothing.
            if (myPlayerControls.moving == true)
                return;

            if (myPlayerControls.moveUp)
                return;

            if (myPlayerControls.moveDown)
                return;

            if (myPlayerControls.moveLeft)
                return;

            if (myPlayerControls.moveRight)
                return;
            myPlayerControls.StopMovementInputs();
            enteringLab = true;
        }
    }

    public void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Block")
        {
            // Only the last block entered or still touched is kept, and Update reads its properties.
            blockCollidedWith = (Block)col.gameObject.GetComponent(typeof(Block));
            collidingWithBlock = true;
        }

        if (col.gameObject.tag == "Enemy")
        {
            // Contact with an enemy starts the death sequence at once, without waiting for Update.
            StartCoroutine(myPlayerControls.DoDeathEffect());
        }
    }

    public void OnTriggerExit(Collider col)
    {

    }

    public void FixedUpdate()
    {
        // Unity runs FixedUpdate before the trigger callbacks of the same physics step, so the
        // flag stays true only while OnTriggerStay keeps setting it again.
        collidingWithBlock = false; //reset for next physics tick
    }

    public void Update()
    {
        if (enteringLab)
        {
            myPlayerControls.movingAllowed = false;
            print("today -Lab entry collide 2");
            enteringLab = false;
            myPlayerControls.moving = false;
            // Returning here skips the block checks for this frame.
            myPlayerControls.frontEndManager.FocusOnPanel (myPlayerControls.frontEndManager.panels[1]);
            return;
        }


        // The checks run in order of priority, so a dangerous block kills even if it also needs a
        // higher drill level. For example, a safe block with drillLevelReq 3 and a drill level of
        // 1 vibrates, stops the player and warns with 3.
        if (collidingWithBlock && blockCollidedWith.isDangerous)
        {
            //Death animation here
            myPlayerControls.movingAllowed = false;
            StartCoroutine(myPlayerControls.DoDeathEffect());
        }
        else if (collidingWithBlock && blockCollidedWith.drillLevelReq > myPlayerControls.currentDrillLevel)
        {
            Handheld.Vibrate();
            myPlayerControls.movingAllowed = false;
            if (blockCollidedWith.drillLevelReq >= 99 ) //if we're at the last level, dont show panel
            {
                return;
            }
            StartCoroutine(frontEndManager.DrillRequirementWarning(blockCollidedWith.drillLevelReq));
        }

        else if (collidingWithBlock && blockCollidedWith.impenetrable)
            myPlayerControls.movingAllowed = false;
        else if (collidingWithBlock && myPlayerControls.currentDrillTemperature >= PlayerControls2.drillMaxRange)
        {
            // With the default drillMaxRange of 50, a temperature of 50 stops the player here, but
            // super mode's 999999 keeps it from being reached.
            myPlayerControls.movingAllowed = false;
            Handheld.Vibrate();
            GameObject thermoGO = GameObject.Find("Thermo01");
            thermoGO.SendMessage("TriggerScalePulse");
            frontEndManager.tutorialScript.TutorialDrillTempWarning();
        }


        else
            myPlayerControls.movingAllowed = true;
    }
}
