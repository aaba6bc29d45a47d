/*
 * Two byte-backed enums of pivot choices, whose values count up from zero in declared order.
 */
using UnityEngine;

namespace RepTile
{
    enum HorizontalPivot : byte
    {
        FrontLeft,
        BackLeft,
        BackRight,
        FrontRight,
        Center
    }

    enum VerticalPivot : byte
    {
        Bottom,
        Middle,
        Top
    }
}
