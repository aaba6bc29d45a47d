/*
 * Builds the game scene in code and then fills the logbook. Load clears EasyTouch, passes Build to
 * Engine.LoadScene and, once that returns, copies each objectives row into its Objective. Build
 * goes from scene-wide objects to the canvas and its panels, then the Game Manager object with its
 * scripts, the save utility, the world with the player, zones and an enemy, and finally the
 * RepTile map. Inspector references are wired only at the end of Build, when every object they
 * point to exists. Scripts look up Game Manager, 3D Game World Objects and Text_Tutorial by name,
 * so renaming any of them here means changing those lookups too.
 */
using System;
using System.Collections.Generic;
using Google2u;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using RepTile;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as the engine would load it: the objects the scripts look up,
/// with their inspector values, the map pieces under Resources "MapPieces", a RepTile tile set and
/// the level laid out in a RepTile map. The level runs south from the player's start (z falls).
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Each name's index is the index scripts use into FrontEndManager.panels. Index 7 is the
    /// element card that Block.Collect opens, and index 12 is the tutorial panel that
    /// Tutorial.ShowTip opens, so the order must not change.
    /// </summary>
    static readonly string[] PanelNames =
    {
        "Panel_LogBook", "Panel_PeriodicTable", "Panel_LoadScreen", "Panel_MainMenu", "Panel_Pause",
        "Panel_GameWorldUI", "Panel_Credits", "Panel_ElementInfo", "Panel_Hint", "Panel_BindResult",
        "Panel_NewCompound", "Panel_ResetProfile", "Panel_Tutorial"
    };

    // Atomic number, name, symbol, group, group number, description 0 and 1, two facts.
    static readonly string[][] Elements =
    {
        new[] { "1", "Hydrogen", "H", "NonMetal", "Group 1", "1.008", "the lightest element", "Most of the Sun is hydrogen.", "Two hydrogen atoms and one oxygen make water." },
        new[] { "3", "Lithium", "Li", "Alkali Metal", "Group 1", "6.94", "a soft, light metal", "Lithium floats on oil.", "Phone batteries use it." },
        new[] { "6", "Carbon", "C", "NonMetal", "Group 14", "12.011", "the element of life", "Diamonds are carbon.", "So is the lead in a pencil." },
        new[] { "7", "Nitrogen", "N", "NonMetal", "Group 15", "14.007", "most of the air", "Air is 78% nitrogen.", "Liquid nitrogen boils at -196 C." },
        new[] { "8", "Oxygen", "O", "NonMetal", "Group 16", "15.999", "the gas we breathe", "Oxygen makes up 21% of the air.", "It is the most common element in the Earth's crust." },
        new[] { "9", "Fluorine", "F", "Halogen", "Group 17", "18.998", "the most reactive element", "Toothpaste has fluoride in it.", "It reacts with almost everything." },
        new[] { "11", "Sodium", "Na", "Alkali Metal", "Group 1", "22.990", "a metal that fizzes in water", "Sodium is soft enough to cut with a knife.", "Street lamps glow orange with it." },
        new[] { "16", "Sulphur", "S", "NonMetal", "Group 16", "32.06", "a yellow solid", "Volcanoes smell of sulphur.", "Matches use it." },
        new[] { "17", "Chlorine", "Cl", "Halogen", "Group 17", "35.45", "a green, poisonous gas", "It keeps swimming pools clean.", "Salt is half chlorine." },
        new[] { "19", "Potassium", "K", "Alkali Metal", "Group 1", "39.098", "a metal that burns lilac", "Bananas are rich in potassium.", "It reacts fast with water." },
        new[] { "20", "Calcium", "Ca", "Alkaline Earth", "Group 2", "40.078", "the metal in bones", "Bones and teeth need calcium.", "Chalk is calcium carbonate." },
        new[] { "26", "Iron", "Fe", "Transition Metal", "Group 8", "55.845", "the metal of steel", "The Earth's core is mostly iron.", "Blood is red because of iron." },
        new[] { "29", "Copper", "Cu", "Transition Metal", "Group 11", "63.546", "a red metal", "Wires are made of copper.", "The Statue of Liberty is copper." },
        new[] { "53", "Iodine", "I", "Halogen", "Group 17", "126.904", "a purple solid", "Seaweed is rich in iodine.", "It turns into a gas without melting." },
        new[] { "87", "Francium", "Fr", "Alkali Metal", "Group 1", "223", "a very rare metal", "Less than 30 grams exist at once.", "It is highly radioactive." },
    };

    /// <summary>Builds the scene and fills the logbook as the scene's state machine does.</summary>
    public static void Load()
    {
        EasyTouch.Reset();
        Engine.LoadScene(Build);
        // Runs after LoadScene returns, when the Game Manager exists and its objectives array has
        // been set by Build.
        FillObjectives();
    }

    /// <summary>
    /// With a parent given, SetParent with false keeps the new object's local values, so it sits at
    /// its parent's origin.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        var g = new GameObject(name, types);
        if (parent != null) g.transform.SetParent(parent, false);
        return g;
    }

    /// <summary>
    /// UI objects get a RectTransform as their first component, ahead of any others passed in.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] types)
    {
        var all = new List<Type> { typeof(RectTransform) };
        all.AddRange(types);
        return Make(name, parent, all.ToArray());
    }

    static TextMeshProUGUI Label(string name, Transform parent, string text = "")
    {
        var label = Ui(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static Transform T(GameObject g) => g.transform;

    static void Build()
    {
        Make("Main Camera", null, typeof(Camera));
        Make("MenuEffectsCamera", null, typeof(Camera));
        Make("Audio Event Manager", null, typeof(PlayMakerFSM));
        Make("GameData", null, typeof(GameData_Objectives));

        // The canvas comes before "Game Manager", so the logbook's objectives start before the
        // front end hides the panels.
        var canvas = T(Ui("Canvas_Laboratree", null, typeof(Canvas), typeof(GraphicRaycaster)));
        Ui("Panel_JustBlack", canvas);
        Ui("FPSCounter", canvas, typeof(Text), typeof(FPS));
        Label("TextDrillLevel", canvas);
        var panels = new GameObject[PanelNames.Length];
        // panels[i] is always named PanelNames[i], which is what the index rules above rely on.
        for (int i = 0; i < panels.Length; i++) panels[i] = Ui(PanelNames[i], canvas);

        var logbook = T(panels[0]);
        Label("Logbook_TextDrillLevel", logbook);
        // One logbook entry is made per objectives row. The count is read from a fresh
        // GameData_Objectives, whose Rows is filled by its field initialiser, giving ten entries.
        var objectives = new Objective[new GameData_Objectives().Rows.Count];
        for (int i = 0; i < objectives.Length; i++)
        {
            // The "00" format pads the number, so the entries are named Objective01 to
            // Objective10.
            var o = T(Ui("Objective" + (i + 1).ToString("00"), logbook));
            Label("Text_CompoundName", o);
            var req = T(Ui("ReqPanel", o));
            // Three requirement slots, ChemReq1Text to ChemReq3Text, match the three element
            // columns of an objectives row.
            for (int k = 1; k <= 3; k++) Label("ChemReq" + k + "Text", T(Ui("ChemReq" + k, req)));
            Ui("CompoundStatusImage", T(Ui("CompoundStatusImageBG", o)), typeof(Image));
            Ui("CompoundStatusTick", o, typeof(Image));
            objectives[i] = o.gameObject.AddComponent<Objective>();
        }

        var table = T(panels[1]);
        Label("Ptable_TextDrillLevel", table);
        var elementsPanel = T(Ui("Panel_Elements", table));
        // Each periodic-table card is named after its element and carries an Element filled from
        // the same row as its two labels.
        foreach (var e in Elements)
        {
            var card = Ui(e[1], elementsPanel, typeof(Image));
            Label("Text_ElementName", T(card), e[1]);
            Label("Text_ElementSymbol", T(card), e[2]);
            Fill(card.AddComponent<Element>(), e);
        }
        var hydrogenArrow = Ui("Hydrogen_TutorialArrow", table);
        var oxygenArrow = Ui("Oxygen_TutorialArrow", table);
        for (int i = 1; i <= 3; i++) Label("Text_ElementSymbol", T(Ui("Element0" + i, table, typeof(Image))));
        var bindArrow = Ui("Bind_TutorialArrow", T(Ui("Button_Bind", table)));

        var menu = T(panels[3]);
        Label("StartText", T(Ui("Button_Start", menu)), "Start");
        Label("Completion_Text", menu);
        Label("HighScoreText", menu);

        var pause = T(panels[4]);
        Label("SuperModeText", pause, "Super Mode is OFF");

        var hud = T(panels[5]);
        Label("ScoreText", hud, "Score: 0");
        Label("TemperatureText", hud);
        var bar = Ui("TemperatureBar", hud, typeof(GameWorldHudManager));
        ((RectTransform)bar.transform).sizeDelta = new Vector2(20, 200);
        // Thermo01 carries the ScalePulse that receives TriggerScalePulse.
        Ui("Thermo01", hud, typeof(ScalePulse));
        Ui("DPad Controller", hud);
        Ui("Button_Pause", hud);

        var info = T(panels[7]);
        var back = T(Ui("PanelBack01", info));
        Ui("Image_Element", back, typeof(Image));
        foreach (var name in new[] { "Text_ElementName", "Text_ElementSymbol", "Text_ElementDescription0", "Text_ElementDescription1", "Text_ElementGroup", "Text_ElementFact1", "Text_ElementFact2" })
            Label(name, back);
        Ui("ColourStripe", info, typeof(Image));
        Ui("Image_Status", info, typeof(Image));
        var addToBinderArrow = Ui("AddToBinder_TutorialArrow", T(Ui("Button_AddToBinder", info)));
        Ui("Button_Back", info);

        Label("Text_Hint", T(panels[8]));
        Label("Hint_TextDrillLevel", T(panels[8]));
        Label("Text_GeneralInfo1", T(panels[9]));
        for (int i = 1; i <= 5; i++) Label("Text_GeneralInfo" + i, T(panels[10]));
        Ui("Image_NewCompound", T(panels[10]), typeof(Image));
        var resetText = Label("Text_ResetProfile", T(panels[11]), "Are you sure that you want to reset your player profile? All progress will be lost.");
        Ui("Button_Confirm", T(panels[11]), typeof(Image));
        Ui("Button_Cancel", T(panels[11]), typeof(Image));
        Label("Text_Tutorial", T(panels[12]));
        Ui("Button_Next", T(panels[12]));

        // GameManager, FrontEndManager, SaveSystem and Tutorial share one object because
        // Tutorial.Awake gets the other two with GetComponent on its own object. Block.Collect and
        // the save utility also find this object by the name Game Manager.
        var gameManagerObject = Make("Game Manager", null);
        var gameManager = gameManagerObject.AddComponent<GameManager>();
        var frontEnd = gameManagerObject.AddComponent<FrontEndManager>();
        var saveSystem = gameManagerObject.AddComponent<SaveSystem>();
        var tutorial = gameManagerObject.AddComponent<Tutorial>();
        var saver = Make("Reptile Save Utility", null).AddComponent<RepTile_ES2_Saver_Script>();

        var world = T(Make("3D Game World Objects", null));
        var player = Make("PlayerCharacter", world, typeof(BoxCollider));
        player.GetComponent<BoxCollider>().size = Vector3.one * 0.8f;
        // The pivot's z turn faces the detector: 0 south, 90 west, 180 north, 270 east.
        var pivot = T(Make("CharacterPivot", T(player)));
        pivot.localEulerAngles = new Vector3(270, 0, 0);
        // A thin feeler just past the player's front: at rest it touches the next tile only.
        var detector = Make("ForwardDetector", pivot, typeof(BoxCollider), typeof(PlayerForwardDetector));
        detector.transform.localPosition = Vector3.up * 0.55f;
        // The pivot's x turn of 270 points its local up toward falling z. The feeler therefore
        // sits at z -0.55 and spans -0.51 to -0.59. It overlaps the 0.9-wide trigger of the tile
        // centred at z -1, whose near edge is -0.55, but stays clear of the player's own cell.
        Trigger(detector, 0.8f).size = new Vector3(0.8f, 0.08f, 0.8f);
        var body = T(Make("Albert01_Body", pivot));
        Make("Suit", body, typeof(MeshRenderer));
        Make("Eye", body, typeof(MeshRenderer));
        var controls = player.AddComponent<PlayerControls2>();
        controls.repairEffect = Asset("Effects/RepairEffect");
        controls.deathByFireEffect = Asset("Effects/DeathByFireEffect");

        var lab = Make("LabEntry", world, typeof(BoxCollider));
        lab.tag = "Lab Entry";
        lab.transform.position = new Vector3(0, 0, 2);
        // Stretched 3 along z, the lab trigger spans z 0.5 to 3.5, so it begins just north of the
        // player's 0.8 box at the origin, which reaches z 0.4.
        Trigger(lab, 1f).size = new Vector3(1, 1, 3);
        var repair = Make("Repair Zone", world, typeof(BoxCollider));
        repair.tag = "Repair Zone";
        // The repair zone is the cell just west of the start, and the tree stands two cells west.
        repair.transform.position = Vector3.left;
        Trigger(repair, 1f);
        var tree = Make("Tree01", world, typeof(BoxCollider));
        tree.transform.position = new Vector3(-2, 0, 0);
        Trigger(tree, 1f);
        var fade = tree.AddComponent<FadeTreeTrigger>();
        fade.trunkMaterial = new Material { name = "Trunk" };
        fade.leavesMaterial = new Material { name = "Leaves" };

        // Bind reaches the enemies from the lab, where the world is hidden, so they stand beside it.
        var enemy = Make("Enemy01", T(Make("Enemies", null)), typeof(ParticleSystem), typeof(MeshRenderer), typeof(BoxCollider));
        enemy.tag = "Enemy";
        // (-1, 0, -3) is an empty cell of the level: row 2, column 1 of the layout in BuildLevel.
        enemy.transform.position = new Vector3(-1, 0, -3);
        Trigger(enemy, 0.9f);
        Make("3D Lightning", T(enemy), typeof(ParticleSystem), typeof(FaceCamera));
        enemy.AddComponent<EnemyValidation>().levelRequirement = 2;

        var map = BuildLevel();
        map.gameObject.SetActive(false);
        // SetParent with true keeps the map's world position, so its cells stay centred where
        // BuildLevel placed them. The save utility's LoadDefaultMapData copies its tiles and hides
        // it.
        map.transform.SetParent(world, true);
        saver.reptileMap = map;

        // Inspector references are set here, after every object they point to has been created.
        frontEnd.panels = panels;
        frontEnd.playerControls = controls;
        frontEnd.elementGroupColours = new Color[10];
        // Group colours run from (0, 0.5, 1) for i = 0 to (0.9, 0.5, 0.1) for i = 9, shifting from
        // blue toward red.
        for (int i = 0; i < 10; i++) frontEnd.elementGroupColours[i] = new Color(i / 10f, 0.5f, 1f - i / 10f);
        frontEnd.currentElementStatusImages = new[] { new Sprite { name = "Status_Needed" }, new Sprite { name = "Status_Collected" } };
        gameManager.objectives = objectives;
        gameManager.emptyBindImage = new Sprite { name = "EmptyBind" };
        tutorial.hydrogen_TutorialArrow = hydrogenArrow;
        tutorial.oxygen_TutorialArrow = oxygenArrow;
        tutorial.addToBinder_TutorialArrow = addToBinderArrow;
        tutorial.bind_TutorialArrow = bindArrow;
        // The four tutorial arrows start hidden. Tutorial turns them on and off as its steps are
        // reached.
        foreach (var arrow in new[] { hydrogenArrow, oxygenArrow, addToBinderArrow, bindArrow }) arrow.SetActive(false);
        saveSystem.deleteProfileConfirmationText = resetText;
        // The reset question label serves SaveSystem both as its confirmation text and as its
        // message label.
        saveSystem.msg_info = resetText;
    }

    /// <summary>
    /// The object must already have a BoxCollider. The collider becomes a trigger cube of the given
    /// side, and callers can reshape it further through the returned box.
    /// </summary>
    static BoxCollider Trigger(GameObject g, float size)
    {
        var box = g.GetComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = Vector3.one * size;
        return box;
    }

    static GameObject Asset(string path)
    {
        // The name is the part after the last slash, so "Effects/RepairEffect" gives RepairEffect.
        // A path with no slash keeps its whole text, because LastIndexOf returns -1.
        var g = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Register(path, g);
        return g;
    }

    static void Fill(Element element, string[] e)
    {
        // The columns map onto the component in the order given above Elements. The first column
        // must parse as an int, since it is the index Block.Collect uses into collectedElements.
        element.elementAtomicNumber = int.Parse(e[0]);
        element.elementName = e[1];
        element.elementSymbol = e[2];
        element.elementGroup = e[3];
        element.elementGroupNumber = e[4];
        element.elementDescription0 = e[5];
        element.elementDescription1 = e[6];
        element.elementFact1 = e[7];
        element.elementFact2 = e[8];
    }

    /// <summary>
    /// Each piece is registered under MapPieces, tagged Block and given a 0.9 trigger cube, so two
    /// neighbouring blocks one unit apart leave a 0.1 gap between them.
    /// </summary>
    static GameObject Piece(string name, int level, bool impenetrable = false, bool dangerous = false)
    {
        var g = Asset("MapPieces/" + name);
        g.tag = "Block";
        g.AddComponent<MeshRenderer>();
        Trigger(g.AddComponent<BoxCollider>().gameObject, 0.9f);
        var block = g.AddComponent<Block>();
        block.drillLevelReq = level;
        block.impenetrable = impenetrable;
        block.isDangerous = dangerous;
        return g;
    }

    static GameObject Pickup(string symbol)
    {
        // The symbol must match one of the Elements rows. The pickup is a level-1 block named
        // after the element, such as Pickup_Hydrogen, and Block.Drill collects its Element.
        var e = Array.Find(Elements, x => x[2] == symbol);
        var g = Piece("Pickup_" + e[1], 1);
        Fill(g.AddComponent<Element>(), e);
        return g;
    }

    /// <summary>
    /// A RepTile map laid out as the editor does it: a tile set of the map pieces, then one tile a
    /// cell. The map sits half a cell back so cell (x, 0, z) is centred on (x, 0, z).
    /// </summary>
    static Map BuildLevel()
    {
        // The keys are the layout characters used in rows below.
        var pieces = new Dictionary<string, GameObject>
        {
            ["1"] = Piece("Block_L1", 1),
            ["2"] = Piece("Block_L2", 2),
            ["#"] = Piece("Block_Rock", 1, impenetrable: true),
            ["!"] = Piece("Block_Lava", 1, dangerous: true),
            ["H"] = Pickup("H"),
            ["O"] = Pickup("O"),
            ["C"] = Pickup("C"),
        };
        var asset = ScriptableObject.CreateInstance<MonoTilesAsset>();
        var ids = new Dictionary<string, Guid>();
        foreach (var piece in pieces)
        {
            var tile = new MonoTile { Name = piece.Value.name, Prefab = piece.Value, ID = Guid.NewGuid() };
            asset.definitions.Add(tile.ID, tile);
            // Each piece gets its own tile definition with a fresh Guid, and the layout character
            // maps to that id.
            ids[piece.Key] = tile.ID;
        }
        // The tile set is registered before the map loads its "Level" tile set.
        Resources.Register("LevelMonoTiles", asset);

        Map map = Core.Maps.CreateMap();
        map.transform.position = new Vector3(-0.5f, 0, -0.5f);
        map.AssignTileSet("Level", Core.TileSets.LoadRuntimeDefinitionsOnly("Level"));
        // Rows run south from z = -1; columns from x = -2. '.' is empty.
        string[] rows = { ".!H#.", "..1C.", "..O..", "..2..", "..#.." };
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < rows[r].Length; c++)
                if (ids.TryGetValue(rows[r][c].ToString(), out Guid id))
                    map.PlaceTile(0, new int3(c - 2, 0, -1 - r), new MonoTileObject(0, 0), id);
        return map;
    }

    /// <summary>
    /// Reads each row of the objectives table into its logbook panel with the PlayMaker action,
    /// as the scene's state machine does.
    /// </summary>
    static void FillObjectives()
    {
        var gameManager = Engine.FindAny("Game Manager").GetComponent<GameManager>();
        for (int i = 0; i < gameManager.objectives.Length; i++)
        {
            var action = new GetGameData_ObjectivesDataByIndex
            {
                databaseObj = new FsmGameObject { Value = Engine.FindAny("GameData") },
                rowIndex = new FsmInt { Value = i },
                _CompoundName = new FsmString(),
                _CompoundSymbol = new FsmString(),
                _Element1 = new FsmString(),
                _Element2 = new FsmString(),
                _Element3 = new FsmString(),
            };
            // OnEnter reads row i of the GameData object into the FsmString outputs, which are
            // copied out right below.
            action.OnEnter();
            Objective objective = gameManager.objectives[i];
            // objectiveId is the row index, 0 to 9, so objectives[i] always matches Rows[i].
            objective.objectiveId = i;
            objective.objectiveName = action._CompoundName.Value;
            objective.objectiveSymbol = action._CompoundSymbol.Value;
            objective.objectiveElement1 = action._Element1.Value;
            objective.objectiveElement2 = action._Element2.Value;
            objective.objectiveElement3 = action._Element3.Value;
        }
    }
}
