/*
 * A ScriptableObject subclass that declares no fields or methods of its own.
 */
using UnityEngine;

namespace RepTile
{
    class UtilityObject : ScriptableObject
    {
    }
}
