/*
 * Empty serializable value stored per offset in MultiTile's sub-object map.
 */
using UnityEngine;

namespace RepTile {
	[System.Serializable]
	class MultiTileSubObject
	{
	}
}
