/*
 * Runs the game inside the engine host: each test builds a fresh scene with Boot, then drives it
 * by invoking the same methods the UI calls on named objects, pressing keys or tapping cards, and
 * stepping frames so that moves, panels and timers can finish. The constructor points
 * Application.persistentDataPath at a per-instance temp folder and resets the static drillMaxRange
 * before booting, because both are static and would otherwise carry over from an earlier test.
 * Dispose deletes that folder. Helpers such as EnterWorld, Pad, BackToPlay and
 * CollectHydrogenAndOxygen build on one another and assume the player starts on the origin tile of
 * the default map. Checks read panel states, label texts, component fields and the Engine's Errors
 * and Recorded logs.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's jobs, in the scene that the console host builds, driven by the calls its buttons,
/// keys and taps make. Saves go to a fresh folder.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// The Guid gives each test its own save folder, and xUnit creates a new instance for every
    /// test, so a save written by one test is never loaded by another.
    /// </summary>
    readonly string saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

    public GameTests()
    {
        // Set before Boot, so any profile read during start-up comes from the empty folder and the
        // game begins as a new profile.
        Application.persistentDataPath = saves;
        // Static, and one test lowers it to 2. Resetting it here restores the range that the pause
        // test expects to see after super mode is toggled off.
        PlayerControls2.drillMaxRange = 50;
        Boot();
    }

    public void Dispose()
    {
        // The Exists check is needed because the folder may never have been created; the recursive
        // delete removes any saves inside it.
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
    }

    /// <summary>
    /// The default of 30 frames reaches the main menu. The start-up test sees only the load screen
    /// after 1 frame and the menu after 29 more. The save test calls Boot again in the middle of a
    /// test to act as a restart.
    /// </summary>
    static void Boot(int frames = 30)
    {
        Engine.Reset();
        SceneBuilder.Load();
        Engine.Frames(frames);
    }

    static GameObject Any(string name) => Engine.FindAny(name);
    /// <summary>
    /// Front, Manager and Tutor are all components on the one "Game Manager" object. Each access
    /// looks it up again, so they stay valid after a second Boot replaces the scene.
    /// </summary>
    static FrontEndManager Front => Any("Game Manager").GetComponent<FrontEndManager>();
    static GameManager Manager => Any("Game Manager").GetComponent<GameManager>();
    static Tutorial Tutor => Any("Game Manager").GetComponent<Tutorial>();
    static PlayerControls2 Player => Any("PlayerCharacter").GetComponent<PlayerControls2>();
    /// <summary>
    /// First throws if no panel has that name, which fails the test.
    /// </summary>
    static GameObject Panel(string name) => Front.panels.First(p => p.name == name);
    /// <summary>
    /// Uses activeInHierarchy, so a panel counts only if it and all its parents are active. The
    /// names come back in the order of Front.panels.
    /// </summary>
    static string[] Open => Front.panels.Where(p => p.activeInHierarchy).Select(p => p.name).ToArray();
    /// <summary>
    /// Unlike Any, goes through GameObject.Find, so tests can give either a bare name or a path
    /// such as PanelBack01/Text_ElementName.
    /// </summary>
    static TextMeshProUGUI Label(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>();
    /// <summary>
    /// The tiles of the loaded map are children of this object. MapPieces counts them: 8 on the
    /// default map, and one fewer for each tile drilled or collected.
    /// </summary>
    static Transform LoadedMap => Any("3D Game World Objects").transform.Find("Reptile Map (Loaded Data)");
    static int MapPieces => LoadedMap.childCount;

    static void Call(string target, string method, params object[] args)
    {
        // Fails the test if Engine.Invoke returns false. The single frame after the call lets its
        // effects appear before the next check.
        Assert.True(Engine.Invoke(Any(target), method, args));
        Engine.Frame();
    }

    /// <summary>
    /// Passes the panel object itself, as a button wired to FocusOnPanel would.
    /// </summary>
    static void Show(string panel) => Call("Game Manager", "FocusOnPanel", Panel(panel));

    static void CloseTip()
    {
        // Acts only while the tutorial tip is showing, since CloseCurrentPanel would otherwise
        // close whatever panel is current.
        if (Panel("Panel_Tutorial").activeSelf) Call("Game Manager", "CloseCurrentPanel");
    }

    static void EnterWorld()
    {
        Show("Panel_GameWorldUI");
        CloseTip();
    }

    // A tap on the D-pad: press, release, and the step it makes.
    static void Pad(string move)
    {
        // The 10 frames after the release give the one-tile move time to finish; the keyboard test
        // shows that 8 frames are enough.
        Call("PlayerCharacter", move);
        Call("PlayerCharacter", "DpadFingerUp");
        Engine.Frames(10);
    }

    static void BackToPlay()
    {
        // Forty frames let the element card come up after a pickup; the collect test sees the card
        // after the same wait. Going back then resumes play.
        Engine.Frames(40);
        Call("Game Manager", "GoBackFromElementInfoPanel");
    }

    // Drills south from the start through hydrogen, a plain block and oxygen.
    static void CollectHydrogenAndOxygen()
    {
        // Start at (0,0,0). The first step collects hydrogen at z = -1. The next two drill the
        // plain block at -2 and collect oxygen at -3, so the drill test then finds the player at
        // (0,0,-3) with temperature 3.
        EnterWorld();
        Pad("MoveDown");
        BackToPlay();
        Pad("MoveDown");
        Pad("MoveDown");
        BackToPlay();
    }

    // Collects both, then opens the lab with hydrogen and oxygen in the binder.
    static void FillBinderWithWater()
    {
        CollectHydrogenAndOxygen();
        // The lab opens with a tip on a new profile. After it closes, 30 frames pass, as in the
        // other lab tests, before any card is tapped.
        Show("Panel_PeriodicTable");
        CloseTip();
        Engine.Frames(30);
        AddToBinder("Hydrogen");
        AddToBinder("Oxygen");
    }

    static void TapCard(string element)
    {
        // Simulates a touch on the card object; the frame lets the tapped card become the shown
        // one.
        EasyTouch.Tap(Any(element));
        Engine.Frame();
    }

    static void AddToBinder(string element)
    {
        TapCard(element);
        // AddElementToBinder acts on the card that the tap just selected, so the tap has to come
        // first.
        Call("Game Manager", "AddElementToBinder");
    }

    /// <summary>
    /// A tolerance of 1e-3 allows for float drift left by animated moves.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");

    [Fact]
    public void StartUpShowsTheLoadScreenThenTheMainMenuWithTheDefaultMap()
    {
        // One frame only: the load screen is the single open panel.
        Boot(1);
        Assert.Equal(new[] { "Panel_LoadScreen" }, Open);
        // 1 + 29 frames brings the total to the 30 that Boot uses by default.
        Engine.Frames(29);

        Assert.Equal(new[] { "Panel_MainMenu" }, Open);
        Assert.Equal("Start", Label("StartText").text);
        Assert.Equal("High Score:\n0", Label("HighScoreText").text);
        Assert.Equal("0%", Label("Completion_Text").text);
        Assert.Equal(8, MapPieces);
        // On the main menu the map and the world root are both inactive, although the 8 tiles are
        // already loaded.
        Assert.False(Any("Reptile Map").activeSelf);
        Assert.False(Any("3D Game World Objects").activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void KeysAndTheDPadMoveOneTileAndARefusedMoveSnapsBack()
    {
        EnterWorld();
        // W held for a single frame and then released gives exactly one tile north, on +z.
        Input.SetKey(KeyCode.W, true);
        Engine.Frame();
        Input.SetKey(KeyCode.W, false);
        Engine.Frames(8);
        Near(new Vector3(0, 0, 1), Player.transform.position);

        Pad("MoveRight");
        Near(new Vector3(1, 0, 1), Player.transform.position);
        // A step to the right turns the pivot to 270 degrees on z.
        Assert.Equal(270, Any("CharacterPivot").transform.localEulerAngles.z);
        Pad("MoveDown");
        Near(new Vector3(1, 0, 0), Player.transform.position);

        // A fourth step south from (1,0,0) is refused. The player snaps back to the same tile.
        // With no DpadFingerUp sent, lockInput remains set.
        Call("PlayerCharacter", "MoveDown");
        Engine.Frames(10);
        Near(new Vector3(1, 0, 0), Player.transform.position);
        Assert.True(Player.lockInput);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CollectingAnElementShowsItsCardAndBackReturnsToPlay()
    {
        EnterWorld();
        Pad("MoveDown");
        Engine.Frames(40);

        // The collected flags and symbols are indexed by atomic number, so hydrogen is entry 1 and
        // oxygen is entry 8.
        Assert.True(Manager.collectedElements[1]);
        Assert.Equal("H", Manager.collectedElementsAsSymbols[1]);
        Assert.Equal("Score: 50", Label("ScoreText").text);
        Assert.Equal("1. Hydrogen", Label("PanelBack01/Text_ElementName").text);
        // Play is paused while the card is shown. Outside the lab the add-to-binder button is
        // hidden.
        Assert.Equal(0, Time.timeScale);
        Assert.False(Any("Button_AddToBinder").activeSelf);
        // 8 - 1: the collected hydrogen tile leaves the map.
        Assert.Equal(7, MapPieces);

        Call("Game Manager", "GoBackFromElementInfoPanel");
        // Going back restores timeScale to 1 and closes the card.
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("Panel_GameWorldUI", Open);
        Assert.DoesNotContain("Panel_ElementInfo", Open);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DrillingHeatsTheDrillAndHardBlocksHintOrStop()
    {
        CollectHydrogenAndOxygen();

        // Three tiles drilled give 3, which is shown as 30°C.
        Assert.Equal(3, Player.currentDrillTemperature);
        Assert.Equal("30°C", Label("TemperatureText").text);
        Near(new Vector3(0, 0, -3), Player.transform.position);
        // The block at (0,0,-4) needs drill level 2. The hint shows that level in red, the phone
        // vibrates and the step is refused.
        Assert.Contains("Panel_Hint", Open);
        Assert.Contains("<color=red>2</color>", Label("Text_Hint").text);
        Assert.Contains("Handheld.Vibrate", Engine.Recorded);
        Pad("MoveDown");
        Near(new Vector3(0, 0, -3), Player.transform.position);

        // Super mode drills the level 2 block; the rock beyond stops any drill.
        Show("Panel_Pause");
        // Called while paused, as the pause menu's button does.
        Call("PlayerCharacter", "ToggleSuperMode");
        Show("Panel_GameWorldUI");
        Pad("MoveDown");
        Near(new Vector3(0, 0, -4), Player.transform.position);
        Pad("MoveDown");
        Near(new Vector3(0, 0, -4), Player.transform.position);
        // 8 tiles minus hydrogen, the block, oxygen and the level 2 block leaves 4. The rock is
        // still there.
        Assert.Equal(4, MapPieces);
    }

    [Fact]
    public void AtTheHeatCapTheDrillStopsAndTheThermometerPulsesAndTheRepairZoneCools()
    {
        // With the range cut to 2, the second step south takes the temperature to the cap.
        PlayerControls2.drillMaxRange = 2;
        var dust = new GameObject("Dust");
        // Every piece shares the one effect object, so any copy it spawns is named Dust(Clone) for
        // the check further down.
        foreach (Transform piece in LoadedMap) piece.GetComponent<Block>().destroyedEffect = dust;
        EnterWorld();
        Pad("MoveDown");
        BackToPlay();
        Call("PlayerCharacter", "MoveDown");
        Engine.Frames(5);

        // Hydrogen's step gives 1 and the step into the plain block gives 2. That step is refused,
        // so the block stays (7 pieces) and the player stays at z = -1.
        Assert.Equal(2, Player.currentDrillTemperature);
        Assert.Equal(7, MapPieces);
        Near(new Vector3(0, 0, -1), Player.transform.position);
        // At the cap the thermometer is scaled up, 1.3 on x, for the pulse; the tutorial's
        // overheat tip is marked done and shown.
        Assert.Equal(1.3f, Any("Thermo01").transform.localScale.x, 3);
        Assert.True(Tutor.drillTempWarningDone);
        Assert.Contains("too hot", Label("Text_Tutorial").text);

        CloseTip();
        // The first tap after a refused step only ends that step.
        Pad("MoveUp");
        // The second tap moves back to the start tile, and the step west leaves the player at
        // (-1,0,0).
        Pad("MoveUp");
        Pad("MoveLeft");
        Engine.Frames(10);
        // Ten frames after the step west the drill has gone from 2 back to 0.
        Assert.Equal(0, Player.currentDrillTemperature);
        Engine.Frames(60);
        // Neither the block left undrilled nor the cooling steps leave their effects behind.
        Assert.Null(Engine.FindAny("Dust(Clone)"));
        Assert.Null(Player.transform.Find("RepairEffect(Clone)"));
        // Facing west, the feeler reaches the tree beyond the zone, which fades.
        Assert.True(Any("Tree01").GetComponent<FadeTreeTrigger>().leavesMaterial.GetFloat("_Transparency") < 0.5f);
    }

    [Fact]
    public void ALavaBlockOrAnEnemyKillsThePlayerWhoRestartsWithAPenalty()
    {
        // The world root away from the origin: the player restarts on its own start tile.
        Any("3D Game World Objects").transform.position = new Vector3(5, 0, 0);
        EnterWorld();
        // Setting a score first makes the death penalty visible.
        Manager.currentScore = 1000;
        Pad("MoveLeft");
        // The step south from (4,0,0) after moving west is the deadly one. The suit then turns
        // black, the eyes white, and the D-pad is hidden.
        Call("PlayerCharacter", "MoveDown");
        Engine.Frames(5);

        Assert.Equal(Color.black, Any("Suit").GetComponent<Renderer>().material.color);
        Assert.Equal(Color.white, Any("Eye").GetComponent<Renderer>().material.color);
        Assert.False(Any("DPad Controller").activeSelf);
        // After 110 frames the player is back on the start tile at (5,0,0) with at least 100 taken
        // off the score of 1000.
        Engine.Frames(110);
        Near(new Vector3(5, 0, 0), Player.transform.position);
        Assert.True(Manager.currentScore <= 900);
        int score = Manager.currentScore;
        Assert.Equal(Color.white, Any("Suit").GetComponent<Renderer>().material.color);

        // The enemy needs drill level 2 before it shows and can hurt.
        GameObject enemy = Any("Enemy01");
        enemy.transform.position = Player.transform.position + Vector3.right;
        // At drill level 1 the enemy's collider is off, so it cannot hurt the player.
        Assert.False(enemy.GetComponent<BoxCollider>().enabled);
        Player.currentDrillLevel = 2;
        // Raising currentDrillLevel alone is followed by this broadcast, after which the enemy
        // emits particles.
        Any("Enemies").BroadcastMessage("DisableEnemies");
        Assert.True(enemy.GetComponent<ParticleSystem>().enableEmission);
        Pad("MoveRight");
        Engine.Frames(120);
        // Touching the enemy costs exactly 100 against the score read after the respawn.
        Assert.Equal(score - 100, Manager.currentScore);
        // One frame after the camera turns, the light has the same rotation.
        Any("Main Camera").transform.rotation = Quaternion.Euler(30, 0, 0);
        Engine.Frame();
        Assert.True(Any("Main Camera").transform.rotation == Any("3D Lightning").transform.rotation);
    }

    [Fact]
    public void TheLabShowsCollectedElementsAndTheirCards()
    {
        EnterWorld();
        Pad("MoveDown");
        BackToPlay();
        Call("PlayerCharacter", "DpadFingerUp");
        Pad("MoveUp");
        // From the hydrogen tile two steps north lead past the start tile. After 150 frames the
        // lab is open.
        Pad("MoveUp");
        Engine.Frames(150);

        Assert.Contains("Panel_PeriodicTable", Open);
        // A green symbol marks a collected element and white one not yet found.
        Assert.Equal(Color.green, Any("Hydrogen").transform.Find("Text_ElementSymbol").GetComponent<TextMeshProUGUI>().color);
        Assert.Equal(Color.white, Any("Oxygen").transform.Find("Text_ElementSymbol").GetComponent<TextMeshProUGUI>().color);
        CloseTip();
        Engine.Frames(30);

        TapCard("Iron");
        Assert.Equal("alloy", Any("Image_Element").GetComponent<Image>().sprite.name);
        // Iron's card uses the "alloy" art and the group colour at index 3. Status image 0 and a
        // hidden add button mark an element not yet collected.
        Assert.Equal(Front.elementGroupColours[3], Any("ColourStripe").GetComponent<Image>().color);
        Assert.Equal("26. Iron", Label("PanelBack01/Text_ElementName").text);
        Assert.Equal("The metal of steel", Label("Text_ElementDescription1").text);
        Assert.Same(Front.currentElementStatusImages[0], Any("Image_Status").GetComponent<Image>().sprite);
        Assert.False(Any("Button_AddToBinder").activeSelf);

        Call("Game Manager", "GoBackFromElementInfoPanel");
        Engine.Frames(30);
        TapCard("Hydrogen");
        // The collected hydrogen gets status image 1 and the add-to-binder button.
        Assert.Equal("misc", Any("Image_Element").GetComponent<Image>().sprite.name);
        Assert.Same(Front.currentElementStatusImages[1], Any("Image_Status").GetComponent<Image>().sprite);
        Assert.True(Any("Button_AddToBinder").activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBinderBindsANewCompoundOnceAndRejectsOtherMixes()
    {
        FillBinderWithWater();
        // Element01 is the first binder slot; it shows the symbol of the first card added.
        Assert.Equal("H", Any("Element01").transform.Find("Text_ElementSymbol").GetComponent<TextMeshProUGUI>().text);
        Assert.True(Any("Button_Bind").activeSelf);

        Call("Game Manager", "BindElements");
        Assert.Contains("Panel_NewCompound", Open);
        // Water's result shows its formula and the new drill level. Binding sets the drill to 2,
        // the score to 200, enables the enemy's collider and empties the binder.
        Assert.Equal("H₂O", Label("Text_GeneralInfo3").text);
        Assert.Equal("2", Label("Text_GeneralInfo4").text);
        Assert.Equal(2, Player.currentDrillLevel);
        Assert.Equal(200, Manager.currentScore);
        Assert.True(Any("Enemy01").GetComponent<BoxCollider>().enabled);
        Assert.Equal(0, Manager.numberOfElementsInBinder);
        Call("Game Manager", "CloseBinderResult");
        // Closing the result leads to the logbook alone.
        Assert.Equal(new[] { "Panel_LogBook" }, Open);

        Show("Panel_PeriodicTable");
        Engine.Frames(30);
        AddToBinder("Hydrogen");
        AddToBinder("Oxygen");
        Call("Game Manager", "BindElements");
        // A second water is reported as already made and leaves the drill level unchanged.
        Assert.StartsWith("You have already created Water", Label("Text_GeneralInfo1").text);
        Assert.Equal(2, Player.currentDrillLevel);
        Call("Game Manager", "CloseBinderResult");

        foreach (var element in new[] { "Hydrogen", "Oxygen", "Hydrogen", "Oxygen" }) AddToBinder(element);
        // Only three of the four adds take, so the binder holds three elements at most.
        Assert.Equal(3, Manager.numberOfElementsInBinder);
        Call("Game Manager", "BindElements");
        // Two hydrogens and an oxygen are not on the list.
        Assert.StartsWith("The elements that you tried to combine are not on the list", Label("Text_GeneralInfo1").text);
        // Two hydrogens are not water: each required element is matched once.
        AddToBinder("Hydrogen");
        AddToBinder("Hydrogen");
        Call("Game Manager", "BindElements");
        Assert.StartsWith("The elements that you tried to combine are not on the list", Label("Text_GeneralInfo1").text);
        AddToBinder("Hydrogen");
        // Clearing empties the slot text and hides the bind button.
        Call("Game Manager", "ClearBinder");
        Assert.Equal(string.Empty, Any("Element01").transform.Find("Text_ElementSymbol").GetComponent<TextMeshProUGUI>().text);
        Assert.False(Any("Button_Bind").activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheLogbookShowsEachCompoundAndWhichRequirementsAreCollected()
    {
        EnterWorld();
        Pad("MoveDown");
        BackToPlay();
        Show("Panel_LogBook");

        // Objective01 is water and Objective03 has a third requirement, oxygen.
        Transform water = Any("Objective01").transform, sulphate = Any("Objective03").transform;
        Assert.Equal("Water\nH₂O", water.Find("Text_CompoundName").GetComponent<TextMeshProUGUI>().text);
        // After only hydrogen is collected, water's first requirement is green and its second,
        // still missing, is white. The unused third slot is hidden.
        Assert.Equal(Color.green, water.Find("ReqPanel/ChemReq1/ChemReq1Text").GetComponent<TextMeshProUGUI>().color);
        Assert.Equal(Color.white, water.Find("ReqPanel/ChemReq2/ChemReq2Text").GetComponent<TextMeshProUGUI>().color);
        Assert.False(water.Find("ReqPanel/ChemReq3").gameObject.activeSelf);
        Assert.Equal("O", sulphate.Find("ReqPanel/ChemReq3/ChemReq3Text").GetComponent<TextMeshProUGUI>().text);
        // The tick has alpha 0 while the compound is not yet made.
        Assert.Equal(0, water.Find("CompoundStatusTick").GetComponent<Image>().color.a);
        Assert.Equal("Water", water.Find("CompoundStatusImageBG/CompoundStatusImage").GetComponent<Image>().sprite.name);
        Assert.Equal(2, Manager.objectives[0].objectiveNumberOfElements);
        Assert.Equal(3, Manager.objectives[2].objectiveNumberOfElements);
    }

    [Fact]
    public void PauseSuperModeTheTemperatureBarAndTheFpsCounter()
    {
        EnterWorld();
        Player.currentDrillTemperature = 5;
        Engine.Frames(30);
        // A temperature of 5 gives a bar 20 high.
        Assert.Equal(20f, ((RectTransform)Any("TemperatureBar").transform).sizeDelta.y, 3);
        // The counter reads the engine's fixed rate of 50 frames a second.
        Assert.Equal("FPS: 50.00", Any("FPSCounter").GetComponent<Text>().text);

        Show("Panel_Pause");
        Assert.Equal(0, Time.timeScale);
        float time = Time.time;
        Engine.Frames(5);
        // With timeScale 0, five frames leave Time.time where it was.
        Assert.Equal(time, Time.time);
        Call("PlayerCharacter", "ToggleSuperMode");
        Assert.Equal("Super Mode is ON", Label("SuperModeText").text);
        Assert.Equal(10, Player.currentDrillLevel);
        Call("PlayerCharacter", "ToggleSuperMode");
        // Turning super mode off brings the drill from 10 back to 1 and restores the range of 50.
        Assert.Equal(1, Player.currentDrillLevel);
        Assert.Equal(50, PlayerControls2.drillMaxRange);
        Show("Panel_GameWorldUI");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ASavedGameContinuesAfterARestartAndAResetStartsOver()
    {
        FillBinderWithWater();
        Call("Game Manager", "BindElements");
        Call("Game Manager", "CloseBinderResult");
        Call("Game Manager", "Save");

        Boot();
        // After the restart the menu offers Continue, and the high score and completion come from
        // the save.
        Assert.Equal("Continue", Label("StartText").text);
        Assert.Equal("High Score:\n200", Label("HighScoreText").text);
        Assert.Equal("10%", Label("Completion_Text").text);
        // 8 tiles minus hydrogen, the block and oxygen leaves 5, so drilled tiles stay gone after
        // loading.
        Assert.Equal(5, MapPieces);
        Assert.Equal(200, Manager.currentScore);
        Assert.True(Manager.collectedElements[8]);
        Assert.Equal("O", Manager.collectedElementsAsSymbols[8]);
        Assert.True(Manager.objectives[0].objectiveCompleted);
        Assert.Equal(2, Player.currentDrillLevel);
        Assert.True(Tutor.ftue_completed);
        Assert.Empty(Engine.Errors);

        // A saved tile whose prefab is gone is left out, and the rest of the save still loads.
        LoadedMap.Cast<Transform>().First(t => !t.GetComponent<Element>()).name = "Block_Gone";
        Call("Game Manager", "Save");
        Boot();
        Assert.Equal(4, MapPieces);
        Assert.Equal(2, Player.currentDrillLevel);
        Assert.Empty(Engine.Errors);

        // The same pair of calls as the reset panel's buttons. The 10 frames let the new profile
        // load.
        Call("Game Manager", "ConfirmDeleteProfile");
        Call("Game Manager", "ResetProfileInit");
        Engine.Frames(10);
        Assert.Equal("Start", Label("StartText").text);
        // The reset brings back the default map, level 1 and an unfinished tutorial.
        Assert.Equal(8, MapPieces);
        Assert.False(Manager.collectedElements[8]);
        Assert.Equal(1, Player.currentDrillLevel);
        Assert.False(Tutor.ftue_completed);
        Assert.DoesNotContain("Panel_ResetProfile", Open);
    }

    [Fact]
    public void TheTutorialLeadsANewProfileToItsFirstCompound()
    {
        Show("Panel_GameWorldUI");
        // A new profile entering the world gets the first tutorial text.
        Assert.Equal(Tutorial.ftue_String_01, Label("Text_Tutorial").text);
        CloseTip();
        Pad("MoveDown");
        Engine.Frames(40);
        Call("Game Manager", "GoBackFromElementInfoPanel");
        // Returning from hydrogen's card moves the tutorial to step 2; oxygen's pickup moves it to
        // 3.
        Assert.Equal(2, Tutor.ftue_currentStep);
        CloseTip();
        Pad("MoveDown");
        Pad("MoveDown");
        BackToPlay();
        Assert.Equal(3, Tutor.ftue_currentStep);

        Show("Panel_PeriodicTable");
        // Opening and leaving the lab moves the tutorial through steps 5, 6 and 7.
        Assert.Equal(5, Tutor.ftue_currentStep);
        Show("Panel_GameWorldUI");
        Assert.Equal(6, Tutor.ftue_currentStep);
        Show("Panel_PeriodicTable");
        Assert.Equal(7, Tutor.ftue_currentStep);
        Show("Panel_LogBook");
        // At step 7 the logbook visit raises the arrow that points at the hydrogen card.
        Assert.True(Tutor.hydrogen_TutorialArrow.activeSelf);

        Show("Panel_PeriodicTable");
        CloseTip();
        Engine.Frames(30);
        TapCard("Hydrogen");
        // Tapping hydrogen moves the arrow to the add button; adding hydrogen lowers the card
        // arrow.
        Assert.True(Tutor.addToBinder_TutorialArrow.activeSelf);
        Call("Game Manager", "AddElementToBinder");
        Assert.False(Tutor.hydrogen_TutorialArrow.activeSelf);
        Assert.False(Tutor.ftue_completed);
        AddToBinder("Oxygen");
        // The tutorial completes when oxygen joins hydrogen in the binder, and the bind arrow
        // appears.
        Assert.True(Tutor.ftue_completed);
        Assert.True(Tutor.bind_TutorialArrow.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GridMoveStepsOneGridCellTowardTheHeldAxis()
    {
        // The frame before the key lets the new component start.
        var mover = new GameObject("Mover").AddComponent<GridMove>();
        Engine.Frame();
        Input.SetKey(KeyCode.D, true);
        Engine.Frames(3);
        Input.SetKey(KeyCode.D, false);
        // D held for 3 frames, then 60 frames to finish, gives a single cell along +x with the
        // mover facing +x.
        Engine.Frames(60);

        Near(Vector3.right, mover.transform.position);
        Near(Vector3.right, mover.transform.forward);
    }

    [Fact]
    public void ElementTutorialArrowsPointOnlyAtHydrogenAndOxygen()
    {
        // Each card gets an "Arrow" child, an Element with the given name and an
        // ElementTutorialArrow; one frame lets the arrow component act.
        GameObject Card(string element)
        {
            var card = new GameObject(element + "Card");
            new GameObject("Arrow").transform.SetParent(card.transform, false);
            card.AddComponent<Element>().elementName = element;
            card.AddComponent<ElementTutorialArrow>();
            return card;
        }
        GameObject oxygen = Card("Oxygen"), iron = Card("Iron");
        Engine.Frame();

        Assert.True(oxygen.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(iron.transform.GetChild(0).gameObject.activeSelf);
    }
}
