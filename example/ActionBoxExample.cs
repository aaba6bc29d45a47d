/*
 * Builds a one-object ActionBOX scene inside Engine.LoadScene's callback, runs three frames so the
 * On_start event has fired, and prints both boxes. It then holds Space for one frame, releases it
 * for another frame and prints the boxes again. Switch owns the events, while the boxes are only
 * the targets of the actions.
 */
using System;
using System.Collections.Generic;
using Obvatia;
using Obvatia.ActionBox;
using UnityEngine;
using EventType = Obvatia.ActionBox.EventType;

/// <summary>
/// A scene author's ActionBOX, run in the stand-in: "Switch" moves both boxes on start and
/// deactivates "Box2" when Space goes down. Its fields are filled as the engine's inspector would.
/// </summary>
public static class ActionBoxExample
{
    public static void Run()
    {
        GameObject box1 = null, box2 = null;
        Engine.LoadScene(() =>
        {
            box1 = new GameObject("Box1");
            box2 = new GameObject("Box2");
            var move = Action(ActionType.Move, box1, box2);
            move.vector3 = new Vector3(2, 0, 0);
            var hide = Action(ActionType.Deactivate, box2);
            var onStart = new EventInfo { id = 1, eventType = EventType.On_start, actions = new List<ActionInfo> { move } };
            // EventBOX turns this key into a KeyCode by its name, so ABoxKeyCode.Space is read as
            // KeyCode.Space.
            var onSpace = new EventInfo { id = 2, eventType = EventType.Key_down, key = ABoxKeyCode.Space, actions = new List<ActionInfo> { hide } };
            var toggle = new GameObject("Switch");
            toggle.AddComponent<ActionBOX>().game_objects = new[]
            {
                new GameObjectInfo { id = 1, gameObject = toggle, events = new List<EventInfo> { onStart, onSpace } }
            };
        });
        Engine.Frames(3);
        Print(box1, box2);
        Console.WriteLine("Space down");
        // Space stays down for exactly one frame, so the Key_down event fires once; the frame
        // after the release lets the key read as up again.
        Input.SetKey(KeyCode.Space, true);
        Engine.Frame();
        Input.SetKey(KeyCode.Space, false);
        Engine.Frame();
        Print(box1, box2);
    }

    /// <summary>
    /// int_1 is left at 0, so EventInfo.Run starts Perform() without the event's object, and each
    /// action works on the targets given here.
    /// </summary>
    static ActionInfo Action(ActionType type, params GameObject[] targets) => new ActionInfo
    {
        actionType = type, gameObjects = targets, probability = 100, string_1 = "", string_2 = "", string_3 = "",
    };

    static void Print(params GameObject[] boxes)
    {
        foreach (var box in boxes)
            Console.WriteLine(box.name + ": position " + box.transform.position + ", " + (box.activeSelf ? "active" : "inactive"));
    }
}
