/*
 * Tile definition for a single prefab; it adds nothing to PrefabTile's prefab, anchor, name and
 * ID.
 */
using UnityEngine;

namespace RepTile {
	[System.Serializable]
	class MonoTile : PrefabTile
	{
	}
}
