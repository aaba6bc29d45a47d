using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace RepTile
{

	/// <summary>
	/// base class with layeredtileObjectcollection and mapLayeredCollection and their child constructs
	/// </summary>
	[Serializable]
	internal class LayeredCollection
	{
		[SerializeField]
		public IDMap idMap = new IDMap();
	}

	/// <summary>
	/// This is a serialized class that is used to return the tileobjects defined in each layer of a 
	/// given tilemap or tile chunk. It is is mostly used for temporary storage to easily return the 
	/// tile objects when rebuilding the map when running in player mode, or for saving tilemaps as
	/// prefabs  (TileMapBase.cs, Layer.cs, LayerBase.cs, TileMapSaver.cs)
	/// </summary>
	[Serializable]
	internal class LayeredTileObjectCollection : LayeredCollection, ISerializationCallbackReceiver
	{

		/// <summary>
		/// A collection of all the 'Layers' stored in the class,
		/// indexed to the List Index.
		/// </summary>
		[NonSerialized]
		private Dictionary<int, Layer> layerHash = new Dictionary<int, Layer>();

		/// <summary>
		/// Serialized version, for decentralized usage. Use layerHash.
		/// </summary>
		[SerializeField]
		private List<int> layerKeys;

		/// <summary>
		/// Serialized version, for decentralized usage. Use layerHash.
		/// </summary>
		[SerializeField]
		private List<Layer> layerValues;

		public Dictionary<int, Layer> LayerHash
		{
			get { return layerHash; }
		}

		public int[] LayerHashKeys
		{
			get
			{
				int[] keyArray = new int[layerHash.Keys.Count];
				layerHash.Keys.CopyTo(keyArray, 0);
				return keyArray;
			}
		}

		public void AddLayer(int layerIndex, string newLayerName)
		{
			layerHash.Add(layerIndex, new Layer (newLayerName));
		}

		/// <summary>
		/// Whether the loaded 'chunk' has values saved.
		/// </summary>
		public bool isEmpty
		{
			get
			{
				foreach ( Layer loadedLayer in layerHash.Values )
				{
					// Multi-tiles count too, so a layer holding only multi-tiles is not empty.
					if ( loadedLayer.tiles.Keys.Count > 0 || loadedLayer.multiTiles.Count > 0 )
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Empty the loaded 'chunk' of any layers and it's values.
		/// </summary>
		public void Clear()
		{
			foreach ( Layer loadedLayer in layerHash.Values )
			{
				loadedLayer.tiles.Clear();
			}

			// Layers are replaced, not kept, so layer names and indices are gone after clearing.
			layerHash = new Dictionary<int, Layer>();
		}

		/// <summary>
		/// Store a tileObject.
		/// </summary>
		/// <param name="layerIndex">Layer Index.</param>
		/// <param name="index">Tile Index.</param>
		/// <param name="tileObject">Value being stored.</param>
		public void AddTile(int layerIndex, int3 index, TileObject tileObject)
		{
			if ( !layerHash.ContainsKey(layerIndex) )
				AddLayer(layerIndex, "unnamed");

			if (!layerHash[layerIndex].tiles.ContainsKey(index))
				layerHash[layerIndex].tiles.Add(index, tileObject);
			else
				layerHash[layerIndex].tiles[index] = tileObject;


		}

		public void AddTile(int layerIndex, MultiTileObject multiTileObject)
		{
			if ( !layerHash.ContainsKey(layerIndex) )
				AddLayer(layerIndex, "unnamed");

			// Reference check keeps the same multi-tile from being listed twice in a layer.
			if (!layerHash[layerIndex].multiTiles.Contains(multiTileObject))
				layerHash[layerIndex].multiTiles.Add(multiTileObject);

		}

		/// <summary>
		/// Serialized version, for decentralized usage. Use layerHash.
		/// </summary>
		public void OnBeforeSerialize()
		{
			layerKeys = new List<int>();
			layerValues = new List<Layer>();

			foreach ( int key in layerHash.Keys )
			{
				layerKeys.Add(key);
				layerValues.Add(layerHash[key]);
			}
		}

		/// <summary>
		/// Serialized version, for decentralized usage. Use layerHash.
		/// </summary>
		public void OnAfterDeserialize()
		{
			layerHash = new Dictionary<int, Layer>();

			// Missing or short value lists leave the collection empty rather than throwing on a
			// mismatched index.
			if ( layerKeys == null || layerValues == null || layerKeys.Count > layerValues.Count )
				return;

			for ( int i = 0; i < layerKeys.Count; i++ )
			{
				layerHash.Add(layerKeys[i], layerValues[i]);
			}
		}

		/// <summary>
		/// The 'Layer' class, containing a list of tile objects attached to their index value.
		/// Map Layers and Chunk Tile Layers (referenced in Layer.cs), are self-contained and store multiple of these
		/// </summary>
		[Serializable]
		public class Layer : ISerializationCallbackReceiver
		{
			/// <summary>
			/// Layer Label.
			/// </summary>
			[SerializeField]
			private string layerName;

			/// <summary>
			/// Serialized version, for decentralized usage. Only stores MonoTileObjects.
			/// </summary>
			[SerializeField]
			private List<int3> monoTileKeys;

			/// <summary>
			/// Serialized version, for decentralized usage. Use monoTileKeys.
			/// </summary>
			[SerializeField]
			private List<MonoTileObject> monoTileValues;

			/// <summary>
			/// A collection of all the 'TileObjects' stored in the class,
			/// indexed to the cell in the map.
			/// </summary>
			[NonSerialized]
			public Dictionary<int3, TileObject> tiles = new Dictionary<int3, TileObject>();


			[SerializeField]
			public List<MultiTileObject> multiTiles = new List<MultiTileObject>();


			public Layer (string name)
			{
				layerName = name;
			}

			/// <summary>
			/// Layer Name.
			/// </summary>
			public string LayerName
			{
				get { return layerName; }
			}


			/// <summary>
			/// Array of all the stored key points in this layer,
			/// used for decentralized access to the values in this class.
			/// </summary>
			/// <returns>Index of stored key points the tiles.Keys list.</returns>
			public int3[] TileKeys
			{
				get
				{
					int3[] keyArray = new int3[tiles.Keys.Count];
					tiles.Keys.CopyTo(keyArray, 0);
					return keyArray;
				}
			}

			/// <summary>
			/// Serialized version, for decentralized usage. Use tiles.Keys.
			/// </summary>
			public void OnBeforeSerialize()
			{
				monoTileKeys = new List<int3>();
				monoTileValues = new List<MonoTileObject>();

				int3[] keys = TileKeys;

				for ( int i = 0; i < keys.Length; i++ )
				{
					if ( tiles[keys[i]] == null )
						continue;

					Type tileType = tiles[keys[i]].GetType();

					// Exact type match: subclasses of MonoTileObject and other tile types are not
					// written, so they are absent after reload.
					if ( tileType == typeof(MonoTileObject) )
					{
						monoTileKeys.Add(keys[i]);
						monoTileValues.Add((MonoTileObject)tiles[keys[i]]);
					}
				}
			}

			/// <summary>
			/// Serialized version, for decentralized usage. Use tiles.Keys.
			/// </summary>
			public void OnAfterDeserialize()
			{
				tiles = new Dictionary<int3, TileObject>();

				if ( monoTileKeys == null || monoTileValues == null || monoTileKeys.Count > monoTileValues.Count )
					return;

				for ( int i = 0; i < monoTileKeys.Count; i++ )
				{
					tiles.Add(monoTileKeys[i], monoTileValues[i]);
				}

			}
		}
	}

	/// <summary>
	/// map chunks draw from this to load again multitiles + alternate layers
	/// </summary>
	[Serializable]
	internal class MapLayeredCollection : LayeredCollection
	{
		[SerializeField]
		private List<Layer> layerList = new List<Layer>();

		public List<Layer> LayerList { get { return layerList; } }

		public int Count
		{
			get { return layerList.Count; }
		}

		private static int[] keys;

		public int[] Keys
		{
			get
			{
				keys = new int[Count];

				for ( int i = 0; i < keys.Length; i++ )
					keys[i] = i;

				return keys;
			}
		}

		public void AddLayer(string newLayerName)
		{
			Layer newLayer = new Layer(newLayerName);

			layerList.Add(newLayer);
		}

		public void RemoveLayer ( int index )
		{

			// Out-of-range indices are ignored; negative indices are not checked here.
			if (layerList.Count <= index)
				return;

			// Tiles are cleaned up before the layer leaves the list so their scene objects are not
			// left behind.
			layerList[index].CleanUp();
			layerList.RemoveAt(index);
		}

		/// <summary>
		/// Whether the loaded 'chunk' has values saved.
		/// </summary>
		public bool isEmpty
		{
			get
			{
				foreach ( Layer loadedLayer in layerList )
				{
					// Only single-cell tiles are checked here; any tile occupying a cell appears
					// in tiles.
					if ( loadedLayer.tiles.Keys.Count > 0 )
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Empty the loaded 'chunk' of any layers and it's values.
		/// </summary>
		public void Clear()
		{
			foreach ( Layer loadedLayer in layerList )
			{
				loadedLayer.CleanUp();
				loadedLayer.tiles.Clear();
			}

			layerList = new List<Layer>();
		}

		private static DefinitionObject definition;
		/// <summary>
		/// Store a tileObject.
		/// </summary>
		/// <param name="layerIndex">Layer index.</param>
		/// <param name="index">Tile index.</param>
		/// <param name="tileObject">Value being stored.</param>
		public void AddTile(int layerIndex, int3 index, TileObject tileObject, Guid definitionID)
		{

			if ( idMap.tileSet == null)
				return;

			definition = idMap.tileSet.GetDefinition(tileObject.GetType(), definitionID);

			if (definition == null)
				return;

			if (layerList.Count <= layerIndex)
				return;

			// The tile carries only this byte; it may be 0 when all 255 bytes for the type are
			// taken.
			byte id = idMap.TryMapNewID(tileObject.GetType(), definitionID);

			tileObject.KeyByte = id;

			int3 ind;
			// A multi-cell tile is stored under every cell it covers, all pointing at the same
			// object.
			int3 [ ] inds = tileObject.GetOccupiedIndices(definition, index);

			for ( int i = 0; i < inds.Length; i ++)
			{
				ind = inds [ i ];

				if (!layerList [ layerIndex ].tiles.ContainsKey(ind))
					layerList [ layerIndex ].tiles.Add(ind , tileObject);
				else
				{
					// The existing tile is removed with all its cells and cleaned up first, so no
					// cell keeps a reference to a partly overwritten tile.
					RemoveTile(ind, layerIndex, false );
					layerList [ layerIndex ].tiles[ind] = tileObject;
				}
			}
		}

		/// <summary>
		/// Used when the tile already has its key byte, so the definition comes from the idMap
		/// instead of a guid; no layer range check is made here.
		/// </summary>
		public void AddTileOnRebuild(int layerIndex, int3 index, TileObject tileObject)
		{

			definition = idMap.GetDefinition(tileObject);

			if ( definition == null )
				return;

			int3 ind;
			int3[] inds = tileObject.GetOccupiedIndices(definition, index);

			for ( int i = 0; i < inds.Length; i++ )
			{
				ind = inds[i];

				if ( !layerList[layerIndex].tiles.ContainsKey(ind) )
					layerList[layerIndex].tiles.Add(ind, tileObject);
				else
				{
					RemoveTile(ind, layerIndex, false );
					layerList[layerIndex].tiles[ind] = tileObject;
				}
			}
		}

		/// <summary>
		/// Shared static buffer reused across calls to RemoveTile.
		/// </summary>
		private static int3[] occupiedIndices;

		/// <summary>
		/// Remove the tile at the cell, together with all cells it occupies, and clean it up.
		/// </summary>
		public void RemoveTile(int3 cellIndex, int layerIndex, bool runTime)
		{
			if (layerList.Count <= layerIndex)
				return;

			Layer layer = layerList[layerIndex];

			if (layer.tiles.ContainsKey(cellIndex))
			{
				TileObject tileObject = layer.tiles[cellIndex];

				if (tileObject == null)
				{
					layer.tiles.Remove(cellIndex);
				}
				else
				{
					DefinitionObject tileDefinition = idMap.GetDefinition(tileObject);

					// Without a definition the covered cells are unknown, so only the given cell
					// is freed.
					if (tileDefinition == null)
					{
						layer.tiles.Remove(cellIndex);
					}
					else
					{
						// A multi-cell tile computes its cells from its own stored pivot, so any
						// cell it covers may be given.
						occupiedIndices = tileObject.GetOccupiedIndices(tileDefinition, cellIndex);

						for ( int i = 0; i < occupiedIndices.Length; i++ )
						{
							if (layer.tiles.ContainsKey(occupiedIndices[i]))
							{
								layer.tiles.Remove(occupiedIndices[i]);
							}
						}
					}

					// Runtime removal and editor removal clean up through different paths on the
					// tile.
					if (runTime)
						tileObject.CleanUpRunTime();
					else
						tileObject.CleanUp();
				}
			}
		}

		/// <summary>
		/// The 'Layer' class, containing a list of tile objects attached to their index value.
		/// Map Layers and Chunk Tile Layers (referenced in Layer.cs), are self-contained and store multiple of these
		/// </summary>
		[Serializable]
		public class Layer : ISerializationCallbackReceiver
		{
			/// <summary>
			/// Layer Label.
			/// </summary>
			[SerializeField]
			private string layerName;

			[NonSerialized]
			private static TileObject[] tileArray;

			/// <summary>
			/// Whether the TileMap (chunk) or Layer prefab (in LayerHub), is currently assigned to be rendered.
			/// </summary>
			[SerializeField]
			public bool visible = true;

			/// <summary>
			/// A collection of all the 'TileObjects' stored in the class,
			/// indexed to the cell in the map.
			/// </summary>
			[NonSerialized]
			public Dictionary<int3, TileObject> tiles = new Dictionary<int3, TileObject>();

			/// <summary>
			/// Serialized version, for decentralized usage. Use tiles.
			/// </summary>
			[SerializeField]
			private List<int3> tileKeys = new List<int3>();

			/// <summary>
			/// Serialized version, for decentralized usage. Use tiles.
			/// </summary>
			[SerializeField]
			private List<MonoTileObject> monoTileValues = new List<MonoTileObject>();

			[SerializeField]
			private List<MTOC> mtOc = new List<MTOC>();

			[SerializeField]
			private List<MultiTileObject> multiTileValues = new List<MultiTileObject>();


			public Layer(string layerName)
			{
				this.layerName = layerName;
			}

			/// <summary>
			/// Layer Name.
			/// </summary>
			public string LayerName
			{
				get { return layerName; }

				set { layerName = value; }
			}


			/// <summary>
			/// Array of all the stored key points in this layer,
			/// used for decentralized access to the values in this class.
			/// </summary>
			/// <returns>tiles.Keys list.</returns>
			public int3[] TileKeys
			{
				get
				{
					int3[] keyArray = new int3[tiles.Keys.Count];
					tiles.Keys.CopyTo(keyArray, 0);
					return keyArray;
				}
			}
			

			/// <summary>
			/// Triggers the Show method of the TileObjects in this layer.
			/// TileMapEditor has a reference to the scripts to be able to call this method.
			/// </summary>
			public void Show()
			{
				visible = true;

				tileArray = new TileObject[tiles.Values.Count];
				tiles.Values.CopyTo(tileArray, 0);

				for ( int i = 0; i < tileArray.Length; i++ )
				{
					// Iterates a copy of the values, so a tile's Show may change the dictionary
					// without breaking the loop; multi-tiles are shown once per occupied cell.
					tileArray[i].Show();
				}
			}

			/// <summary>
			/// Triggers the Hide method of the TileObjects in this layer.
			/// TileMapEditor has a reference to the scripts to be able to call this method.
			/// </summary>
			public void Hide()
			{
				visible = false;

				tileArray = new TileObject[tiles.Values.Count];
				tiles.Values.CopyTo(tileArray, 0);

				for ( int i = 0; i < tileArray.Length; i++ )
				{
					tileArray[i].Hide();
				}
			}

			/// <summary>
			/// Whether a tile has been assigned against/within this cell.
			/// ONLY RuntimeTileEditor uses this at the moment.
			/// </summary>
			/// <param name="cellIndex"></param>
			/// <returns></returns>
			public bool CellOccupied(int3 cellIndex)
			{
				if ( tiles.ContainsKey(cellIndex) )
					return true;
				else
					return false;
			}

			public void CleanUp()
			{
				if ( tiles == null )
					return;

				foreach(TileObject tileObject in tiles.Values)
				{
					// Cleanup runs once per cell, so a multi-cell tile is cleaned up more than
					// once.
					tileObject.CleanUp();
				}

				tiles.Clear();
			}

			/// <summary>
			/// Serialized version, for decentralized usage. Use tiles.Keys.
			/// </summary>
			public void OnBeforeSerialize()
			{

				
				int3[] keys = new int3[tiles.Keys.Count];
				tiles.Keys.CopyTo(keys, 0);

				// Keys and values copied from the same dictionary line up by position, which pairs
				// each cell with its tile below.
				TileObject[] vals = new TileObject[tiles.Keys.Count];
				tiles.Values.CopyTo(vals, 0);

				tileKeys.Clear();
				monoTileValues.Clear();
				multiTileValues.Clear();

				mtOc = new List<MTOC>();

				for ( int i = 0; i < keys.Length; i++ )
				{

					if (vals[i] != null)
					{
						// Exact type match: only MultiTileObject and MonoTileObject are written;
						// other tile types are absent after reload.
						if ( vals[i].GetType() == typeof(MultiTileObject) )
						{
							// Each multi-tile is written once, with all its cells gathered in the
							// matching MTOC at the same list index.
							if (!multiTileValues.Contains((MultiTileObject)vals[i]))
							{
								multiTileValues.Add((MultiTileObject)vals[i]);
								mtOc.Add(new MTOC(keys [ i ]));
							}
							else
							{
								// IndexOf finds the multi-tile by reference, so mtOc stays aligned
								// with multiTileValues.
								mtOc [ multiTileValues.IndexOf ( (MultiTileObject)vals [ i ])].keys.Add (keys [ i ] );
							}
						}
						else if ( vals[i].GetType() == typeof(MonoTileObject) )
						{
							tileKeys.Add(keys[i]);
							monoTileValues.Add((MonoTileObject)vals[i]);
						}
					}
				}
			}

			/// <summary>
			/// Serialized version, for decentralized usage. Use tiles.Keys.
			/// </summary>
			public void OnAfterDeserialize()
			{
				tiles = new Dictionary<int3, TileObject>();

				for ( int i = 0; i < tileKeys.Count; i++ )
				{
					// Relies on tileKeys and monoTileValues having equal length as written in
					// OnBeforeSerialize.
					tiles.Add(tileKeys[i], (TileObject)monoTileValues[i]);
				}

				for ( int i = 0; i < multiTileValues.Count; i ++ )
				{
					MultiTileObject mto = multiTileValues [ i ];

					for ( int j = 0; j < mtOc [ i ].keys.Count; j++ )
					{
						// Each stored cell is mapped back to the single multi-tile object,
						// restoring the shared reference.
						tiles.Add (mtOc [ i ].keys [j ],  mto);
					}
				}
			}

			/// <summary>
			/// Holds the cell list of one multi-tile, since Unity cannot serialize a list of lists
			/// directly.
			/// </summary>
			[Serializable]
			private class MTOC
			{
				[SerializeField]
				public List<int3> keys = new List<int3>();

				public MTOC ( int3 oneKey)
				{
					keys = new List<int3>();
					keys.Add(oneKey);
				}

				public MTOC(int3[] keyArray)
				{
					keys = new List<int3>();

					for (int i = 0; i< keyArray.Length; i ++)
					{
						keys.Add( keyArray [ i ]);
					}
				}

				
			}
		}
	}

	/// <summary>
	/// Layers keyed by an arbitrary int; tiles are grouped by type, each tile mapped to one index.
	/// </summary>
	[Serializable]
	internal class TempLayeredCollection : LayeredCollection, ISerializationCallbackReceiver
	{

		/// <summary>
		/// A collection of all the 'Layers' stored in the class,
		/// indexed to the List Index.
		/// </summary>
		[NonSerialized]
		private Dictionary<int, Layer> layerHash = new Dictionary<int, Layer>();

		/// <summary>
		/// Serialized version, for decentralized usage. Use layerHash.
		/// </summary>
		[SerializeField]
		private List<int> layerKeys = new List<int>();

		/// <summary>
		/// Serialized version, for decentralized usage. Use layerHash.
		/// </summary>
		[SerializeField]
		private List<Layer> layerValues = new List<Layer>();

		public Dictionary<int, Layer> LayerHash
		{
			get { return layerHash; }
		}

		public int[] LayerHashKeys
		{
			get
			{
				int[] keyArray = new int[layerHash.Keys.Count];
				layerHash.Keys.CopyTo(keyArray, 0);
				return keyArray;
			}
		}

		public TempLayeredCollection()
		{

		}

		public TempLayeredCollection(IDMap idMap)
		{
			this.idMap = idMap;
		}

		public void AddLayer(int layerHashKey, string layerName)
		{
			if (!layerHash.ContainsKey(layerHashKey))
				layerHash.Add(layerHashKey, new Layer(layerName));
		}

		public void AddTile(int layerHashKey, int3 index, TileObject tileObject)
		{
			if (!layerHash.ContainsKey(layerHashKey))
				layerHash.Add(layerHashKey, new Layer("Unnamed Layer"));

			layerHash[layerHashKey].AddTile(tileObject , index);
		}

		/// <summary>
		/// Serialized version, for decentralized usage. Use layerHash.
		/// </summary>

		public void OnBeforeSerialize()
		{
			layerKeys = new List<int>();
			layerValues = new List<Layer>();

			foreach(int key in layerHash.Keys)
			{
				layerKeys.Add(key);
				layerValues.Add(layerHash[key]);
			}
		}

		/// <summary>
		/// Serialized version, for decentralized usage. Use layerHash.
		/// </summary>
		public void OnAfterDeserialize()
		{
			layerHash = new Dictionary<int, Layer>();

			for ( int i = 0; i < layerKeys.Count; i++ )
			{
				layerHash.Add(layerKeys[i], layerValues[i]);
			}
		}

		[Serializable]
		public class Layer : ISerializationCallbackReceiver
		{
			[SerializeField]
			public string layerName = "Unnamed Layer";

			[NonSerialized]
			public Dictionary<Type, ObjectCollection> tiles = new Dictionary<Type, ObjectCollection>();

			[SerializeField]
			private List<string> typeStringList = new List<string>();
			[SerializeField]
			private List<ObjectCollection> objectCollectionList = new List<ObjectCollection>();

			public Layer(string layerName)
			{
				this.layerName = layerName;
			}

			public void AddTile(TileObject tileObject, int3 index)
			{
				Type tileType = tileObject.GetType();

				if (!tiles.ContainsKey(tileType))
					tiles.Add(tileType, new ObjectCollection());

				// Keyed by the tile object, so adding the same tile twice throws instead of moving
				// it.
				tiles[tileType].objectHash.Add(tileObject, index);
			}

			/// <summary>
			/// Serialized version, for decentralized usage. Use tiles.
			/// </summary>
			public void OnBeforeSerialize()
			{
				typeStringList = new List<string>();
				objectCollectionList = new List<ObjectCollection>();

				foreach ( Type key in tiles.Keys )
				{
					typeStringList.Add(key.ToString());
					objectCollectionList.Add(tiles[key]);
				}
			}

			/// <summary>
			/// Serialized version, for decentralized usage. Use tiles.
			/// </summary>
			public void OnAfterDeserialize()
			{
				tiles = new Dictionary<Type, ObjectCollection>();

				Type type;

				for ( int i = 0; i < typeStringList.Count; i++ )
				{
					type = Type.GetType(typeStringList[i]);

					// Types that no longer resolve by name are skipped along with their tiles.
					if (type != null)
					{
						tiles.Add(type, objectCollectionList[i]);
					}
				}
			}

			[Serializable]
			public class ObjectCollection : ISerializationCallbackReceiver
			{

				[NonSerialized]
				public Dictionary<TileObject, int3> objectHash = new Dictionary<TileObject, int3>();

				[SerializeField]
				private List<TileObject> objectList;
				[SerializeField]
				private List<int3> indexList;

				/// <summary>
				/// Serialized version, for decentralized usage. Use objectHash.
				/// </summary>
				public TileObject[] Keys
				{
					get
					{
						TileObject[] keyArray = new TileObject[objectHash.Keys.Count];
						objectHash.Keys.CopyTo(keyArray, 0);
						return keyArray;
					}
				}

				/// <summary>
				/// Serialized version, for decentralized usage. Use objectHash.
				/// </summary>
				public void OnBeforeSerialize()
				{
					objectList = new List<TileObject>();
					indexList = new List<int3>();

					foreach ( TileObject key in objectHash.Keys )
					{
						objectList.Add(key);
						indexList.Add(objectHash[key]);
					}
				}

				/// <summary>
				/// Serialized version, for decentralized usage. Use objectHash.
				/// </summary>
				public void OnAfterDeserialize()
				{
					objectHash = new Dictionary<TileObject, int3>();

					for ( int i = 0; i < objectList.Count; i++ )
					{
						objectHash.Add(objectList[i], indexList[i]);
					}
				}
			}
		}
	}
}
