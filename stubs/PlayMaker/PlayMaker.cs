// Stand-in for PlayMaker: the state machine component whose events drive the game's audio (a
// device, so Fsm.Event only records the event), and the base class, variables and attributes of a
// state machine action.
using System;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public HutongGames.PlayMaker.Fsm Fsm { get; } = new HutongGames.PlayMaker.Fsm();
}

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        public void Event(string eventName) => Debug.Log("PlayMaker event: " + eventName);
    }

    public abstract class FsmStateAction
    {
        public bool Finished { get; private set; }
        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public void Finish() => Finished = true;
    }

    public class FsmGameObject { public GameObject Value; }
    public class FsmInt { public int Value; }
    public class FsmString { public string Value; }

    public enum UIHint { None, Variable }

    [AttributeUsage(AttributeTargets.All)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class RequiredFieldAttribute : Attribute { }
}
