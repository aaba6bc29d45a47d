using System;

namespace Obvatia
{
    /// <summary>
	/// Corresponde a CCAction
    /// Enum with action types with a common argument. (for actions only).
    /// Used to speed up run action method (for actions with default targets)
    /// If this is not used, FsmActor will search for All default targets, event
    /// actions with no target automaticaly to determine (acess type) and made an
    /// slow linear search to run method.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Members count up from 0 in this order, so inserting one shifts the number of every later
        /// member.
        /// </summary>
        SendMessage = 0, // SendMessage or BroadcastMessage
        Animate, // Animate unity animate component
        Activate, // Activate unity GameObejct
        Deactivate, // Deactivate unity GameObject
        Delete, // Destroy an NamedObject
        PlaySound, // Play sound
        LoadScene, // Load new unity scene
        Create, // Instantiate a GameObject
        Move, // Change GameObjects position
        Rotate, // Change position rotation
        Scale, // Change Scale
        LookAt, // Look at an target
        Follow // Follow an target
    };
}
