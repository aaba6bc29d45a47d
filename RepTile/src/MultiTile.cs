/*
 * Prefab tile definition with sub-objects keyed by grid offset, starting with one at offset zero.
 * Because Unity cannot serialize a Dictionary, the map is flattened into parallel key and value
 * lists before saving and rebuilt from them after loading.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RepTile {
	[System.Serializable]
	class MultiTile : PrefabTile, ISerializationCallbackReceiver
	{
		public MultiTile() {
			subObjects.Add( int3.zero, new MultiTileSubObject() );
		}

		#region Properties
		public Dictionary<int3,MultiTileSubObject> SubObjects { get { return subObjects; } }
		/// <summary>
		/// Returns a fresh array of the keys; SubObjects instead exposes the live dictionary.
		/// </summary>
		public int3[] SubObjectKeys {
			get {
				int3[] keys = new int3[subObjects.Keys.Count];
				subObjects.Keys.CopyTo( keys, 0 );
				return keys;
			}
		}
		#endregion

		#region Sub Objects
		Dictionary<int3,MultiTileSubObject> subObjects = new Dictionary<int3, MultiTileSubObject>();
		#endregion
		
		#region Serialization
		[SerializeField]
		List<int3> keys;
		[SerializeField]
		List<MultiTileSubObject> values;

		public void OnBeforeSerialize() {
			int3[] keysArray = new int3[subObjects.Keys.Count];
			subObjects.Keys.CopyTo( keysArray, 0 );
			
			keys = new List<int3>();
			values = new List<MultiTileSubObject>();
			
			for( int i = 0; i < keysArray.Length; i++) {
				keys.Add( keysArray[i] );
				values.Add( subObjects[ keysArray[i] ] );
			}
		}

		/// <summary>
		/// Replaces the dictionary outright, so the constructor's zero entry survives only if it
		/// was saved; a repeated key keeps its last value. The lists are cleared once copied.
		/// </summary>
		public void OnAfterDeserialize() {
			subObjects = new Dictionary<int3, MultiTileSubObject>();
			if( keys == null ) return;

			for( int i = 0; i < keys.Count; i++) {
				if( subObjects.ContainsKey( keys[i] ) ) {
					subObjects[ keys[i] ] = values[i];
				} else {
					subObjects.Add( keys[i], values[i] );
				}
			}
			
			keys.Clear();
			values.Clear();
		}
		#endregion
	}
}
