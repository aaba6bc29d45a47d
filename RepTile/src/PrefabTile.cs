/*
 * Abstract tile definition holding the prefab to instantiate and its anchor, which defaults to a
 * horizontally centred, bottom-aligned pivot.
 */
using UnityEngine;

namespace RepTile {
	[System.Serializable]
	abstract class PrefabTile : DefinitionObject
	{
		#region Private Data Members
		[SerializeField]
		GameObject prefab;
		[SerializeField]
		public PrefabAnchor anchor = new PrefabAnchor();
		#endregion

		#region Properties
		public GameObject Prefab {
			get { return prefab; }
			set { prefab = value; }
		}
		#endregion
	}
}
