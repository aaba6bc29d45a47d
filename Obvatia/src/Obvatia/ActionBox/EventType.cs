namespace Obvatia.ActionBox
{
    /// <summary>
    /// Corresponde a CCEvent
    /// These values identifies the type of FsmEvent,
    /// This informacion is used especially by FsmActor for execute the correct action. ("RunAction" method)
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Values are fixed so saved events keep their meaning. Collision events come first, then
        /// mouse, keyboard, object state and animation, the same order as EventGroup.
        /// </summary>
        On_enter = 0,
        On_exit = 1,
        On_stay = 2,
        Mouse_down = 3,
        Mouse_exit = 4,
        Mouse_up = 5,
        Mouse_over = 6,
        Mouse_enter = 7,
        Key_down = 8,
        Key_up = 9,
        Key_pressing = 10,
        On_start = 11,
        On_enable = 12,
        On_disable = 13,
        On_destroy = 14,
        On_update = 15,
        On_anim_stop = 16
    }
}
