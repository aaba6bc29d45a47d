using System.Collections.Generic;
using System.Linq;
using Google2u;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Obvatia;
using Obvatia.ActionBox;
using UnityEngine;
using Xunit;
using EventType = Obvatia.ActionBox.EventType;

/// <summary>Hears what the actions send.</summary>
public class Recorder : MonoBehaviour
{
    /// <summary>
    /// Message methods are found by name, so Hit and Ping may stay private. Each call appends a
    /// string here in the order it arrives.
    /// </summary>
    public List<string> heard = new List<string>();
    void Hit(string what) => heard.Add(what);
    void Ping() => heard.Add("ping");
}

/// <summary>
/// ActionBOX's jobs: an object with an ActionBOX whose game_objects list events and actions, as a
/// scene holds them (strings empty rather than null).
/// </summary>
public class ActionBoxTests
{
    /// <summary>
    /// xUnit builds a new instance for each Fact, so Engine.Reset runs before every test. The
    /// GameObject constructor registers each object with Engine, so without the reset, objects from
    /// earlier tests would stay registered.
    /// </summary>
    public ActionBoxTests() => Engine.Reset();

    /// <summary>
    /// A probability of 100 lets the action run every time, while 0 keeps it from running (see the
    /// probability test). The curve rises linearly from 0 to 1 over one unit of time.
    /// </summary>
    static ActionInfo Act(ActionType type, params GameObject[] targets) => new ActionInfo
    {
        actionType = type, gameObjects = targets, probability = 100,
        string_1 = "", string_2 = "", string_3 = "", animCurve = AnimationCurve.Linear(0, 0, 1, 1),
    };

    /// <summary>
    /// string_1 names the method and string_3 is its argument, so Send(r, "x") makes a Recorder on
    /// r add "x" to heard.
    /// </summary>
    static ActionInfo Send(GameObject receiver, string what) { var a = Act(ActionType.SendMessage, receiver); a.string_1 = "Hit"; a.string_3 = what; return a; }

    /// <summary>
    /// The id is what ActionBOX.GetEvent looks events up by.
    /// </summary>
    static EventInfo Event(int id, EventType type, params ActionInfo[] actions) =>
        new EventInfo { id = id, eventType = type, actions = actions.ToList() };

    /// <summary>
    /// The ActionBOX sits on its own "Action Box" object, and its one entry, with id 1, points at
    /// target. The first test shows that target, not the box's object, receives the EventBOX.
    /// AddComponent on an active object awakens the component at once.
    /// </summary>
    static ActionBOX Box(GameObject target, params EventInfo[] events)
    {
        var box = new GameObject("Action Box").AddComponent<ActionBOX>();
        box.game_objects = new[] { new GameObjectInfo { id = 1, gameObject = target, events = events.ToList() } };
        return box;
    }

    // Runs the actions from an "on start" event of a holder object, as a scene would.
    static void Run(params ActionInfo[] actions)
    {
        // Every call makes a new holder, so separate Run calls in one test never share events.
        Box(new GameObject("Holder"), Event(1, EventType.On_start, actions));
        Engine.Frame();
    }

    /// <summary>
    /// Quaternion and matrix arithmetic leaves float error, so positions are compared within 0.001
    /// of each other rather than exactly.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");

    [Fact]
    public void StartLinksEveryEventIntoAnEventBoxOnceAndDestroyUnlinksThem()
    {
        var target = new GameObject("Target");
        EventInfo onEnter = Event(7, EventType.On_enter), onUpdate = Event(8, EventType.On_update);
        ActionBOX box = Box(target, onEnter, onUpdate);
        // The first frame runs Start, which is when the events get linked into the target's
        // EventBOX.
        Engine.Frame();

        var events = target.GetComponent<EventBOX>();
        // There is one list per EventType, indexed by the enum's value.
        Assert.Equal(EventBOX.eventListLength, events.eventLists.Length);
        Assert.Same(onEnter, events.eventLists[(int)EventType.On_enter].events.Single());
        Assert.Same(box, onEnter.actionBox);
        // A second registration must not add onUpdate again, so Single checks that linking happens
        // once.
        box.RegEventControllers();
        Assert.Single(events.eventLists[(int)EventType.On_update].events);
        Assert.Same(onUpdate, box.GetEvent(8));
        Assert.Null(box.GetEvent(99));

        // Destroy only schedules the removal, so frames have to pass before the EventBOX left on
        // the target is gone.
        Object.Destroy(box.gameObject);
        Engine.Frames(2);
        Assert.Null(target.GetComponent<EventBOX>());
    }

    [Fact]
    public void EachKindOfEventFiresItsActions()
    {
        var receiver = new GameObject("Receiver").AddComponent<Recorder>();
        // The collider lets the trigger events fire, and the Animation component is needed for
        // On_anim_stop.
        var target = new GameObject("Target", typeof(BoxCollider), typeof(Animation));
        var kinds = new[] { EventType.On_start, EventType.On_enter, EventType.On_stay, EventType.On_exit, EventType.Mouse_down,
            EventType.Mouse_up, EventType.Mouse_over, EventType.Mouse_enter, EventType.Mouse_exit, EventType.Key_down,
            EventType.Key_pressing, EventType.Key_up, EventType.On_disable, EventType.On_enable, EventType.On_anim_stop, EventType.On_destroy };
        // Each event sends its own kind's name, so receiver.heard lists the events that fired.
        var events = kinds.Select((k, i) => Event(i, k, Send(receiver.gameObject, k.ToString()))).ToArray();
        foreach (var e in events) e.key = ABoxKeyCode.Space;
        Box(target, events);
        Engine.Frame();

        // A trigger placed at the target's origin overlaps it. Two frames give enter and then
        // stay, and moving it to x = 5 ends the overlap, which gives exit.
        var other = new GameObject("Other", typeof(BoxCollider));
        other.GetComponent<BoxCollider>().isTrigger = true;
        Engine.Frames(2);
        other.transform.position = Vector3.right * 5;
        Engine.Frame();
        // Mouse events reach the target as the engine's messages, sent here by hand.
        foreach (var message in new[] { "OnMouseDown", "OnMouseUp", "OnMouseOver", "OnMouseEnter", "OnMouseExit" }) target.SendMessage(message);
        // Holding Space for two frames is expected to give Key_down once and Key_pressing twice,
        // as the asserts below count. Releasing it and running one more frame gives Key_up.
        Input.SetKey(KeyCode.Space, true);
        Engine.Frames(2);
        Input.SetKey(KeyCode.Space, false);
        Engine.Frame();
        target.SetActive(false);
        target.SetActive(true);
        var animation = target.GetComponent<Animation>();
        // The clip is very short, so it ends within the five frames and raises On_anim_stop.
        animation.AddClip(new AnimationClip { name = "Wave", length = 0.05f }, "Wave");
        animation.Play("Wave");
        Engine.Frames(5);
        Object.Destroy(target);
        Engine.Frame();

        // Distinct keeps the first occurrence of each name, so this checks both that every kind
        // fired and that they first fired in the listed order.
        Assert.Equal(kinds.Select(k => k.ToString()), receiver.heard.Distinct());
        Assert.Equal(1, receiver.heard.Count(h => h == "Key_down"));
        Assert.Equal(2, receiver.heard.Count(h => h == "Key_pressing"));
    }

    [Fact]
    public void ProbabilityDelayAndTheMyselfTargetBehaveAsPerformSays()
    {
        var never = new GameObject("Never");
        var later = new GameObject("Later");
        var owner = new GameObject("Owner");
        // The myself action names later as its target, but int_1 = 1 turns the scale onto owner,
        // the object holding the event.
        ActionInfo unlikely = Act(ActionType.Move, never), delayed = Act(ActionType.Move, later), myself = Act(ActionType.Scale, later);
        unlikely.probability = 0;
        unlikely.vector3 = delayed.vector3 = myself.vector3 = Vector3.one * 2;
        delayed.delay = 1f;
        myself.int_1 = 1;
        Box(owner, Event(1, EventType.On_start, unlikely, delayed, myself));
        // Ten frames fall short of the one-second delay, so the delayed move has not happened yet.
        // After 50 more frames it has.
        Engine.Frames(10);

        Assert.Equal(Vector3.zero, never.transform.position);
        Assert.Equal(Vector3.zero, later.transform.position);
        Assert.Equal(Vector3.one * 2, owner.transform.localScale);
        Assert.Equal(Vector3.one, later.transform.localScale);
        Engine.Frames(50);
        // In mode 0, with no rotation, the vector is added to the start point: (0,0,0) + (2,2,2).
        Assert.Equal(Vector3.one * 2, later.transform.position);
    }

    [Fact]
    public void SendMessageReachesTheTargetOrItsChildrenWithTheArgument()
    {
        var receiver = new GameObject("Receiver").AddComponent<Recorder>();
        var child = new GameObject("Child").AddComponent<Recorder>();
        child.transform.parent = receiver.transform;
        ActionInfo plain = Send(receiver.gameObject, ""), broadcast = Send(receiver.gameObject, "all");
        plain.string_1 = "Ping";
        broadcast.bool_1 = true;

        // The third action has an empty method name. Engine.Errors staying empty shows it neither
        // sends anything nor logs an error.
        Run(plain, broadcast, Act(ActionType.SendMessage, receiver.gameObject));

        // The plain send calls Ping with no argument and does not reach the child. bool_1 makes
        // the second action a broadcast, so "all" reaches both objects.
        Assert.Equal(new[] { "ping", "all" }, receiver.heard);
        Assert.Equal(new[] { "all" }, child.heard);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnimateSetsAnimatorParametersAndPlaysOrStopsALegacyClip()
    {
        var animated = new GameObject("Animated", typeof(Animator));
        var legacy = new GameObject("Legacy");
        var clip = new AnimationClip { name = "Spin", length = 10 };
        // bool_1 selects Animator parameters, and the wrap mode picks the kind of parameter. Once
        // sets a bool to true, PingPong an int from int_2, ClampForever a float from float_1, and
        // Default plays the state named in string_1.
        ActionInfo Param(WrapMode mode, string name) { var a = Act(ActionType.Animate, animated); a.bool_1 = true; a.wrapMode = mode; a.string_1 = name; a.int_2 = 3; a.float_1 = 0.5f; return a; }
        ActionInfo play = Act(ActionType.Animate, legacy);
        play.animation = clip;
        // float_1 becomes the clip's speed, so -1 plays it backwards.
        play.float_1 = -1;

        Run(Param(WrapMode.Once, "open"), Param(WrapMode.PingPong, "count"), Param(WrapMode.ClampForever, "speed"), Param(WrapMode.Default, "Idle"), play);

        var animator = animated.GetComponent<Animator>();
        Assert.True(animator.GetBool("open"));
        Assert.Equal(3, animator.GetInteger("count"));
        Assert.Equal(0.5f, animator.GetFloat("speed"));
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        // Legacy was created without an Animation component, so finding one here shows the action
        // added it.
        var animation = legacy.GetComponent<Animation>();
        Assert.True(animation.IsPlaying("Spin"));
        Assert.Equal(-1, animation["Spin"].speed);

        ActionInfo stop = Act(ActionType.Animate, legacy);
        stop.animation = clip;
        // bool_2 turns the action into a stop of the clip.
        stop.bool_2 = true;
        Run(stop);
        Assert.False(animation.isPlaying);

        // Eased over a second, the clip keeps advancing from where it started.
        var eased = Act(ActionType.Animate, legacy);
        eased.animation = clip;
        eased.float_1 = 1;
        eased.duration = 1;
        Run(eased);
        Engine.Frames(50);
        // The eased action's time is spread over its one-second duration, so the clip's time keeps
        // rising past 0.4 during the 50 frames.
        Assert.True(animation["Spin"].time > 0.4f, $"clip time {animation["Spin"].time}");
    }

    [Fact]
    public void ActivateAndDeactivateSwitchObjectsScriptsAndEachEngineComponent()
    {
        var parts = new GameObject("Parts", typeof(Animation), typeof(AudioSource), typeof(Camera), typeof(BoxCollider), typeof(ConstantForce),
            typeof(GUIText), typeof(GUITexture), typeof(Light), typeof(NetworkView), typeof(ParticleEmitter), typeof(MeshRenderer), typeof(Rigidbody), typeof(Recorder));
        var child = new GameObject("Child", typeof(Light));
        child.transform.parent = parts.transform;
        // isKinematic is set to true first, so the assert below shows the Rigidbody deactivation
        // changed it.
        parts.GetComponent<Rigidbody>().isKinematic = true;
        var hidden = new GameObject("Hidden");
        hidden.SetActive(false);
        var gone = new GameObject("Gone");
        var actions = new List<ActionInfo>();
        foreach (UnityComponentType kind in new[] { UnityComponentType.Animation, UnityComponentType.AudioSource, UnityComponentType.Camera,
            UnityComponentType.Collider, UnityComponentType.ConstantForce, UnityComponentType.GuiText, UnityComponentType.GuiTexture, UnityComponentType.Light,
            UnityComponentType.NetworkView, UnityComponentType.ParticleEmitter, UnityComponentType.Renderer, UnityComponentType.Rigidbody })
        {
            var a = Act(ActionType.Deactivate, parts);
            a.componentType = ComponentType.UnityComponent;
            a.unityComponent = kind;
            actions.Add(a);
        }
        var script = Act(ActionType.Deactivate, parts);
        script.componentType = ComponentType.ScriptComponent;
        script.string_2 = "Recorder";
        var recursive = Act(ActionType.Deactivate, parts);
        recursive.componentType = ComponentType.UnityComponent;
        recursive.unityComponent = UnityComponentType.Light;
        // bool_1 carries the deactivation on to the children, which reaches the Light on Child.
        recursive.bool_1 = true;
        actions.AddRange(new[] { script, recursive, Act(ActionType.Activate, hidden), Act(ActionType.Deactivate, gone) });

        Run(actions.ToArray());

        Assert.All(parts.GetComponents<Behaviour>(), b => Assert.False(b.enabled));
        Assert.False(parts.GetComponent<Collider>().enabled);
        Assert.False(parts.GetComponent<Renderer>().enabled);
        Assert.False(parts.GetComponent<Rigidbody>().isKinematic);
        Assert.False(child.GetComponent<Light>().enabled);
        Assert.True(hidden.activeSelf);
        Assert.False(gone.activeSelf);
        // Running the action leaves its own bool_1 unchanged.
        Assert.True(recursive.bool_1);
    }

    [Fact]
    public void DeleteDestroysTheObjectAComponentByNameOrAnEngineComponent()
    {
        var doomed = new GameObject("Doomed");
        var parts = new GameObject("Parts", typeof(Recorder), typeof(Light), typeof(BoxCollider));
        var child = new GameObject("Child", typeof(Light));
        child.transform.parent = parts.transform;
        var script = Act(ActionType.Delete, parts);
        script.componentType = ComponentType.CustomComponent;
        script.string_2 = "Recorder";
        var lights = Act(ActionType.Delete, parts);
        lights.componentType = ComponentType.UnityComponent;
        lights.unityComponent = UnityComponentType.Light;
        lights.bool_1 = true;
        var collider = Act(ActionType.Delete, parts);
        collider.componentType = ComponentType.UnityComponent;
        collider.unityComponent = UnityComponentType.Collider;

        Run(Act(ActionType.Delete, doomed), script, lights, collider);
        // Destruction is scheduled rather than immediate, so one more frame lets it take effect.
        Engine.Frame();

        // Assert.Null would test the reference, which is still set. The overloaded == treats a
        // destroyed object as null.
        Assert.True(doomed == null);
        Assert.Null(parts.GetComponent<Recorder>());
        Assert.Null(parts.GetComponent<Light>());
        Assert.Null(child.GetComponent<Light>());
        Assert.Null(parts.GetComponent<Collider>());
    }

    [Fact]
    public void PlaySoundAndLoadSceneGoToTheEngine()
    {
        var sound = Act(ActionType.PlaySound, new GameObject("Any"));
        sound.audioClip = new AudioClip { name = "Bell" };
        var load = Act(ActionType.LoadScene, new GameObject("Any"));
        load.string_1 = "Level2";
        var additive = Act(ActionType.LoadScene, new GameObject("Any"));
        additive.string_1 = "Overlay";
        additive.bool_1 = true;

        Run(sound, load, additive);

        // Engine.Recorded keeps a text line for each engine call the actions make. bool_1 switches
        // LoadLevel to LoadLevelAdditive.
        Assert.Contains(Engine.Recorded, r => r.StartsWith("AudioSource.PlayClipAtPoint Bell"));
        Assert.Contains("Application.LoadLevel Level2", Engine.Recorded);
        Assert.Contains("Application.LoadLevelAdditive Overlay", Engine.Recorded);
    }

    [Fact]
    public void CreateClonesTheTargetUnderAParentAtAnAnchorWithAnOffset()
    {
        var prefab = new GameObject("Crate");
        var parent = new GameObject("Shelf");
        parent.transform.position = new Vector3(0, 0, 10);
        var anchor = new GameObject("Spot");
        anchor.transform.position = new Vector3(5, 0, 0);
        var create = Act(ActionType.Create, prefab);
        create.string_1 = "Spot";
        create.string_2 = "Shelf";
        // string_1 names the anchor and string_2 the parent. The copy lands at the anchor's
        // (5,0,0) plus the offset (0,1,0), giving (5,1,0), as a child of Shelf.
        create.vector3 = Vector3.up;

        Run(create);

        Transform copy = parent.transform.Find("Crate(Clone)");
        Near(new Vector3(5, 1, 0), copy.position);
    }

    [Fact]
    public void MoveWorksInItsFourModesAndEasesOverADuration()
    {
        var anchor = new GameObject("Anchor");
        anchor.transform.position = new Vector3(10, 0, 0);
        var movers = Enumerable.Range(0, 4).Select(i => new GameObject("Mover" + i)).ToArray();
        foreach (var m in movers) m.transform.position = new Vector3(1, 1, 1);
        movers[0].transform.rotation = Quaternion.Euler(0, 90, 0);
        // int_2 picks the mode, 0 to 3, for movers 0 to 3.
        var actions = movers.Select((m, i) => { var a = Act(ActionType.Move, m); a.int_2 = i; a.vector3 = new Vector3(0, 0, 2); return a; }).ToArray();
        actions[3].string_1 = "Anchor";
        var eased = new GameObject("Eased");
        var ease = Act(ActionType.Move, eased);
        ease.int_2 = 3;
        ease.vector3 = new Vector3(4, 0, 0);
        ease.duration = 1;

        Run(actions.Append(ease).ToArray());
        Engine.Frames(25);

        // Mode 0 moves in the object's own space. Turned 90° about y, the local (0,0,2) becomes
        // world (2,0,0), and (1,1,1) + (2,0,0) = (3,1,1).
        Near(new Vector3(3, 1, 1), movers[0].transform.position);
        // Mode 1 sets the world position to the vector itself.
        Near(new Vector3(0, 0, 2), movers[1].transform.position);
        // Mode 2 adds the vector in world space: (1,1,1) + (0,0,2).
        Near(new Vector3(1, 1, 3), movers[2].transform.position);
        // Mode 3 places the mover relative to the object named in string_1: (10,0,0) + (0,0,2).
        Near(new Vector3(10, 0, 2), movers[3].transform.position);
        // With no anchor named, the eased move heads for (4,0,0). Halfway through its one-second
        // duration it is at (2,0,0), and 30 more frames finish it.
        Near(new Vector3(2, 0, 0), eased.transform.position);
        Engine.Frames(30);
        Near(new Vector3(4, 0, 0), eased.transform.position);
    }

    [Fact]
    public void RotateScaleLookAtAndFollowChangeTheTransform()
    {
        var turner = new GameObject("Turner");
        var grower = new GameObject("Grower");
        var watcher = new GameObject("Watcher");
        var follower = new GameObject("Follower");
        var goal = new GameObject("Goal");
        goal.transform.position = new Vector3(0, 0, 10);
        var rotate = Act(ActionType.Rotate, turner);
        rotate.vector3 = new Vector3(0, 90, 0);
        var scale = Act(ActionType.Scale, grower);
        scale.vector3 = Vector3.one;
        // bool_2 adds the vector to the scale, so 1 + 1 gives 2. bool_1 on size sets the scale
        // outright to 3.
        scale.bool_2 = true;
        var sized = new GameObject("Sized");
        var size = Act(ActionType.Scale, sized);
        size.vector3 = Vector3.one * 3;
        size.bool_1 = true;
        var look = Act(ActionType.LookAt, watcher);
        look.string_1 = "Goal";
        var follow = Act(ActionType.Follow, follower);
        follow.string_1 = "Goal";
        follow.float_1 = 5;

        Run(rotate, scale, size, look, follow);

        Assert.Equal(90, turner.transform.eulerAngles.y, 3);
        Assert.Equal(Vector3.one * 2, grower.transform.localScale);
        Assert.Equal(Vector3.one * 3, sized.transform.localScale);
        Near(Vector3.forward, watcher.transform.forward);
        // After Run's single frame, the follower with float_1 = 5 has gone from the origin one
        // unit toward Goal.
        Near(new Vector3(0, 0, 1), follower.transform.position);
    }

    [Fact]
    public void TheObjectivesActionWritesTheBoundOutputsOfAWrappedRow()
    {
        var database = new GameObject("GameData", typeof(GameData_Objectives));
        var action = new GetGameData_ObjectivesDataByIndex();
        // Reset comes before the fields are assigned, so whatever defaults it sets cannot
        // overwrite them.
        action.Reset();
        action.databaseObj = new FsmGameObject { Value = database };
        action.rowIndex = new FsmInt { Value = -1 };
        action.rowName = new FsmString();
        action._CompoundSymbol = new FsmString();
        action._Element3 = new FsmString();

        action.OnEnter();

        // A row index of -1 selects the row named here, as the test name's wrapped row. Only the
        // outputs bound to an FsmString are written, and _CompoundName, never assigned, stays
        // null.
        Assert.Equal("FranciumFluoride", action.rowName.Value);
        Assert.Equal("FrF", action._CompoundSymbol.Value);
        Assert.Equal("null", action._Element3.Value);
        Assert.Null(action._CompoundName);
        Assert.True(action.Finished);

        // A second OnEnter on the same action reads another row into the same outputs.
        action.rowIndex.Value = 12;
        action.OnEnter();
        Assert.Equal("Li2SO4", action._CompoundSymbol.Value);
        Assert.Equal("O", action._Element3.Value);
    }
}
