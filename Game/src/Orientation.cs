/*
 * Two orientations: Horizontal is 0, the default value, and Vertical is 1.
 */
using System;

[Serializable]
public enum Orientation
{
    Horizontal,
    Vertical
}
