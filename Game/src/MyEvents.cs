/*
 * Names event kinds; LENGTH is 2, the number of members before it.
 */
using System;

[Serializable]
public enum MyEvents
{
    CHANGE_COLOR,
    JUMP,
    LENGTH
}
