/*
 * Definition that packages a layered tile collection with the index bounds it covers.
 * RefreshTileSet relinks the collection's ID map to its tile set by name, and ValidateGroup then
 * drops tiles whose key byte the ID map reports as invalid for their type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RepTile {
	[System.Serializable]
	class TileGroup : DefinitionObject {

		#region Members
		[SerializeField]
		IndexBounds bounds;
		[SerializeField]
		LayeredTileObjectCollection tileCollection = new LayeredTileObjectCollection();
		#endregion

		#region Properties
		public LayeredTileObjectCollection TileCollection {
			get { return tileCollection; }
			set { tileCollection = value; }
		}
		public IndexBounds Bounds {
			get { return bounds; }
			set { bounds = value; }
		}
		#endregion

		public TileGroup( LayeredTileObjectCollection layeredCollection, IndexBounds groupBounds ) {
			tileCollection = layeredCollection;
			bounds = groupBounds;
		}
		public void RefreshTileSet() {
			tileCollection.idMap.tileSet = Core.TileSets.GetTileSet( tileCollection.idMap.tileSetName );
		}
		public void ValidateGroup() {
			// The lookup by tile type expects an entry for every type present; a missing one
			// throws KeyNotFoundException.
			Dictionary<System.Type,List<byte>> invalids = tileCollection.idMap.GetInvalidBytes();

			foreach( int hashKey in tileCollection.LayerHashKeys ) {
				LayeredTileObjectCollection.Layer layer = tileCollection.LayerHash[ hashKey ];
				int3[] tileKeys = layer.TileKeys;
				for( int i = 0; i < tileKeys.Length; i++ ) {
					if( invalids[ layer.tiles[ tileKeys[i] ].GetType()].Contains( layer.tiles[ tileKeys[i] ].KeyByte ) ) {
						layer.tiles.Remove( tileKeys[i] );
					}
				}
			}
		}
	}
}
