/*
 * Keeps the scene's list of maps and the cache of loaded tile sets. Maps holds a cached array of
 * Map components, which ValidateSceneMaps refreshes from the scene, sorts, renumbers and compares
 * with the previous array. It raises SceneMapsValidatedChanged only when the two arrays differ,
 * and map creation, removal and naming all work on this array. TileSets loads a set's definition
 * assets from Resources under a name built from the set name and the definition type, and caches
 * the resulting TileSet by name. The asset classes keep their Guid-to-definition dictionaries
 * across Unity serialization by writing them out as parallel key and value lists.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using RepTile;

namespace RepTile 
{
	internal static class Core
	{
		
		/// <summary>
		/// Writes through Debug.Log, not Debug.LogError, so messages appear at normal log level,
		/// formatted as "RepTile: &lt;message&gt;- Error [&lt;code&gt;]".
		/// </summary>
		internal static void LogError(string message, string errorCode)
		{
			UnityEngine.Debug.Log("RepTile: " + message + "- Error [" + errorCode + "]");	
		}
		
		public static class Maps
		{
			/// <summary>
			/// Cached maps as of the last find, creation or removal; every lookup here reads this
			/// array rather than searching the scene.
			/// </summary>
			static Map[] sceneMaps = new Map[0];
			public static bool sceneMapsChanged = false;
			/// <summary>
			/// Snapshot taken at the start of ValidateSceneMaps so CompareValidated can tell
			/// whether the refreshed array differs.
			/// </summary>
			static Map[] sceneMapsBeforeValidation = new Map[0];
			public delegate void ChangedEventHandler(object sender, EventArgs e);
			
			private static ChangedEventHandler h;
			
			public static Map[] SceneMaps
			{
				get { return sceneMaps; }
			}
			
			public static event ChangedEventHandler SceneMapsValidatedChanged
			{
				add
				{
					// Lock-free subscription: read the current handler list, build the combined
					// list, and publish it with CompareExchange only if no other thread replaced
					// the field in the meantime. Otherwise it retries with the newer value, so
					// concurrent subscribers are not lost.
					ChangedEventHandler current = h;
					ChangedEventHandler attempt;
					do {
						attempt = current;
						ChangedEventHandler resultingDelegate = (ChangedEventHandler)Delegate.Combine(attempt, value);
						current = System.Threading.Interlocked.CompareExchange(ref h, resultingDelegate, attempt);

					} while (current != attempt);
				}
				remove
				{
					// Same compare-and-retry loop as add, removing the handler instead of
					// combining it.
					ChangedEventHandler current = h;
					ChangedEventHandler attempt;
					do {
						attempt = current;
						ChangedEventHandler resultingDelegate = (ChangedEventHandler)Delegate.Remove(attempt, value);
						current = System.Threading.Interlocked.CompareExchange(ref h, resultingDelegate, attempt);
						
					} while (current != attempt);
				}
			}
		
			public static void RebuildSceneMaps()
			{
				// Works on the cached array as it stands; if maps may have been added or destroyed
				// since, call ValidateSceneMaps first.
				for(int i = 0; i < sceneMaps.Length; i++)
				{
					sceneMaps[i].Rebuild();
				}
			}
			
			public static void RebuildSceneMaps(string tileSetName)
			{
				for(int i = 0; i < sceneMaps.Length; i++)
				{
					// Only maps whose TileSetName equals the given name exactly are rebuilt.
					if(sceneMaps[i] != null && sceneMaps[i].TileSetName == tileSetName)
						sceneMaps[i].Rebuild();
				}
			}
			
			public static void ValidateSceneMaps()
			{
				// Order matters: the snapshot must be taken before FindMapsInScene replaces the
				// array, and ValidateMapOrder must sort before the comparison, because the
				// comparison is positional. The event is raised with a null sender.
				sceneMapsBeforeValidation = sceneMaps;
				FindMapsInScene();
				ValidateMapOrder();
				CompareValidated();
				if(sceneMapsChanged && h != null)
					h(null, new EventArgs());
			}
			
			/// <summary>
			/// Positional comparison: the list counts as changed on a different length, on an old
			/// slot that is now null (Unity's equality also treats destroyed objects as null), or
			/// on a different map at the same index. Example: old [A,B] and new [B,A] count as
			/// changed even though the same maps remain.
			/// </summary>
			public static void CompareValidated()
			{
				sceneMapsChanged = false;
				if(sceneMaps.Length != sceneMapsBeforeValidation.Length)
				{
					sceneMapsChanged = true;
				}
				else
				{
					for(int i = 0; i < sceneMaps.Length; i++)
					{
						if(sceneMapsBeforeValidation[i] == null)
						{
							sceneMapsChanged = true;
							return;
						}
						else if(sceneMaps[i] != sceneMapsBeforeValidation[i])
						{
							sceneMapsChanged = true;
							return;
						}
					}
				}
			}
			
			public static void FindMapsInScene()
			{
				// Replaces the cache with the active Map components Unity finds, in whatever order
				// it returns them.
				sceneMaps = UnityEngine.Object.FindObjectsOfType(typeof(Map)) as Map[];
			}
			
			static void ValidateMapOrder()
			{
				// Sorts with Map's own comparison and then renumbers, so afterwards creationIndex
				// equals each map's position. Example: after removing index 1 from maps numbered
				// 0, 1, 2, the remaining two get 0 and 1.
				Array.Sort(sceneMaps);
				for(int i = 0; i < sceneMaps.Length; i++)
				{
					sceneMaps[i].creationIndex = i;
				}
			}
			
			static int GetNextCreationIndex()
			{
				// Revalidates so the count reflects the scene; with three maps found the result is
				// 3, the position the new map takes once appended.
				ValidateSceneMaps();
				return sceneMaps.Length;
			}
			

			
			public static Map CreateMap()
			{
				int index = GetNextCreationIndex();
				
				Map m = Map.Create(index, Vector2.one);
				// The map is appended to the cache before naming, so NameNewMap sees it among
				// SceneMaps.
				Utility.ArrayUtility.Add(ref sceneMaps, m);
				NameNewMap(m);
				return m;
			}
			
			public static Map CreateMapFromIndices(Map sourceMap, List<int3> indices)
			{
				int index = GetNextCreationIndex();
				Map newMap = Map.Create(index, sourceMap);
				// The new map copies the source's transform and id map, then gets enough layers to
				// match. Example: a source with 3 layers and a new map with 1 gets 2 added.
				newMap.transform.position = sourceMap.transform.position;
				newMap.transform.rotation = sourceMap.transform.rotation;
				newMap.transform.localScale = sourceMap.transform.localScale;
				
				Utility.ArrayUtility.Add(ref sceneMaps, newMap);
				
				newMap.layerCollection.idMap = sourceMap.layerCollection.idMap.GetCopy();
				int addLayers = sourceMap.layerCollection.Count - newMap.layerCollection.Count;
				for(int i = 0; i < addLayers; i++)
					newMap.AddLayer();
				
				
				for(int i = 0; i < sourceMap.layerCollection.Count; i++)
				{
					// Per layer, maps each distinct tile object under the given indices to every
					// cell it occupies. A tile spanning several cells is therefore collected once,
					// even if several of its cells are listed, and tiles without a definition in
					// the id map are skipped.
					System.Collections.Generic.Dictionary<TileObject, int3[]> idxToOcc = 
						new System.Collections.Generic.Dictionary<TileObject, int3[]>();
				
					for(int j = 0; j < indices.Count; j++)
					{
						if(sourceMap.CellOccupied(indices[j], i))
						{
							TileObject t = sourceMap.layerCollection.LayerList[i].tiles[indices[j]];
							DefinitionObject d = sourceMap.layerCollection.idMap.GetDefinition(t);
							
							if(d != null)
								if(!idxToOcc.ContainsKey(t))
									idxToOcc.Add(t, t.GetOccupiedIndices(d, indices[j]));
						}
					}
					
					// One copy per source tile is stored under all of that tile's occupied cells,
					// so those cells share a single TileObject; occupied cells can lie outside the
					// index list.
					foreach(TileObject to in idxToOcc.Keys)
					{
						TileObject copy = to.GetCopy<TileObject>();
						for( int j = 0; j < idxToOcc[to].Length; j++)
						{
							newMap.layerCollection.LayerList[i].tiles.Add(idxToOcc[to][j], copy);
						}
					}
				}
				
				// Rebuilds once, after every layer has been filled.
				newMap.ReloadAndRebuild(true);
				
				
				return newMap;
			}
			
			public static void RemoveMap(int index)
			{
				// Indices at or past the end are ignored; otherwise the map's whole GameObject is
				// destroyed and its slot removed. Renumbering runs in either case.
				if(index < sceneMaps.Length)
				{
					if(sceneMaps[index] != null)
					{
						UnityEngine.Object.DestroyImmediate(sceneMaps[index].gameObject);
					}
					Utility.ArrayUtility.RemoveAt(ref sceneMaps, index);
				}		
				ValidateMapOrder();		
			}
			
			/// <summary>
			/// Unlike RemoveMap, destroys only the MapInterface and Map components, leaving the
			/// GameObject and its other components in the scene.
			/// </summary>
			public static void StripMap(int index)
			{
				if(index < sceneMaps.Length)
				{
					if(sceneMaps[index] != null)
					{
						MapInterface mi = sceneMaps[index].gameObject.GetComponent(typeof(MapInterface)) as MapInterface;
						if(mi != null)
						{
							UnityEngine.Object.DestroyImmediate(mi);
						}
						UnityEngine.Object.DestroyImmediate(sceneMaps[index]);
					}

					Utility.ArrayUtility.RemoveAt(ref sceneMaps, index);
				}	
				
				ValidateMapOrder();
			}
			
			private static void NameNewMap(Map newMap)
			{
				if(SceneMaps == null)
					ValidateSceneMaps();
					
				List<int> defaultNames = new List<int>();
					
				for(int i = 0; i < SceneMaps.Length; i++)
				{
					if(SceneMaps[i].MapName.StartsWith("Unnamed Map"))
					{
						// TrimStart strips any leading characters found in "Unnamed Map", space
						// included, not the prefix as a whole; only the digits left afterwards
						// matter. Example: "Unnamed Map 03" yields "03", so 3, while "Unnamed Map
						// 1a2" yields "12".
						string suffix = SceneMaps[i].MapName.TrimStart("Unnamed Map".ToCharArray());
						string numString = string.Empty;
						foreach(char c in suffix)
						{
							if(Char.IsNumber(c))
							{
								numString += c;
							}
						}
						
						if(numString == string.Empty)
							continue;
						
						int num;
						// Char.IsNumber accepts some characters that Convert.ToInt32 rejects, and
						// long digit runs overflow; such names are skipped.
						try
						{
							num = Convert.ToInt32(numString);
						}
						catch
						{
							continue;
						}
						defaultNames.Add(num);
					}
				}
				
				defaultNames.Sort();
				
				// Example: existing numbers 0, 1, 1, 3 give lowestFree 2, so the new map is named
				// "Unnamed Map 02". Numbers of 100 or more print with three digits.
				int lowestFree = 0;
				for(int i = 0; i < defaultNames.Count; i++)
				{
					// Walks the sorted numbers until the first gap; duplicates are passed over.
					if(defaultNames[i] == lowestFree)
						lowestFree++;
					else if(defaultNames[i] > lowestFree)
						break;
				} 
				
				newMap.MapName = "Unnamed Map " + lowestFree.ToString("00");
			}
			
		}
		

		
		internal static class TileSets
		{

			public delegate void RemovedDefinitionObjectEventHandler(object sender, EventArgs e);
			
			/// <summary>
			/// Loaded tile sets keyed by name; Load replaces an existing entry, while
			/// LoadRuntimeDefinitionsOnly adds one only when the name is absent.
			/// </summary>
			public static Dictionary<string, TileSet> Hash = new Dictionary<string, TileSet>();
			static string assetPath = "";
			
			public static TileSet GetTileSet(string tileSetName)
			{
				
				if(Hash.ContainsKey(tileSetName))
					return Hash[tileSetName];
				else
					return null;
			}
			
			/// <summary>
			/// False also when the name is present but mapped to null.
			/// </summary>
			public static bool ContainsTileSet(string tileSetName)
			{
				if(Hash.ContainsKey(tileSetName) && Hash[tileSetName] != null)
					return true;
				else
					return false;
			}

			/// <summary>
			/// Loads only the MonoTile and MultiTile definition assets. For types in the same
			/// namespace, typeof(MonoTile) resolves to the same asset name as
			/// typeof(MonoTileObject), since GetAssetName drops "Object". If the name is already
			/// cached, the cache keeps its old set but the newly built one is returned, and the
			/// result is null with error 1000 logged when neither asset exists.
			/// </summary>
			public static TileSet LoadRuntimeDefinitionsOnly(string tileSetName)
			{
				Dictionary<Type, RepTileAsset> assetHash = new Dictionary<Type, RepTileAsset>();
				
				RepTileAsset repTileAsset = TryLoadAsset(tileSetName, typeof(MonoTile));
				if(repTileAsset != null)
					assetHash.Add(typeof(MonoTileObject), repTileAsset);
				
				RepTileAsset multiTileAsset = TryLoadAsset(tileSetName, typeof(MultiTile));
				if(multiTileAsset != null)
					assetHash.Add(typeof(MultiTileObject), multiTileAsset);	
				
				if(assetHash.Count > 0)
				{	
					TileSet loadedSet = new TileSet();
					
					if(!Hash.ContainsKey(tileSetName))
						Hash.Add(tileSetName, loadedSet);
						
					// The set stores the asset's own dictionary object, not a copy, so changes
					// made through the set reach the loaded asset. A missing asset gets an empty
					// dictionary, so lookups under this type key always find an entry.
					if(assetHash.ContainsKey(typeof(MonoTileObject)))
						loadedSet.Definitions.Add(typeof(MonoTileObject), assetHash[typeof(MonoTileObject)].definitions );
					else
						loadedSet.Definitions.Add(typeof(MonoTileObject), new Dictionary<Guid, DefinitionObject>());
						
					if(assetHash.ContainsKey(typeof(MultiTileObject)))
						loadedSet.Definitions.Add(typeof(MultiTileObject), assetHash[typeof(MultiTileObject)].definitions );	
					else
						loadedSet.Definitions.Add(typeof(MultiTileObject), new Dictionary<Guid, DefinitionObject>());
						
					
					return loadedSet;
				}
				else
				{
					LogError("Can't locate any assets belonging to tile set named ' "
						+ tileSetName + "'. Load Failed!", "1000");
					return null;
				}
			}
			
			public static TileSet Load(string tileSetName)
			{
				Dictionary<Type, RepTileAsset> assetHash = new Dictionary<Type, RepTileAsset>();
				
				RepTileAsset repTileAsset = TryLoadAsset(tileSetName, typeof(MonoTileObject));
				if(repTileAsset != null)
					assetHash.Add(typeof(MonoTileObject), repTileAsset);
				
				RepTileAsset multiTileAsset = TryLoadAsset(tileSetName, typeof(MultiTileObject));
				if(multiTileAsset != null)
					assetHash.Add(typeof(MultiTileObject), multiTileAsset);	
					
				RepTileAsset tileGroupAsset = TryLoadAsset(tileSetName, typeof(TileGroup));
				if(tileGroupAsset != null)
					assetHash.Add(typeof(TileGroup), tileGroupAsset);
				
				if(assetHash.Count > 0)
				{	
					TileSet loadedSet = new TileSet();
					
					if(!Hash.ContainsKey(tileSetName))
						Hash.Add(tileSetName, loadedSet);
						
					// This assignment makes a reload replace any set already cached under the
					// name.
					Hash[tileSetName] = loadedSet;
					
					if(assetHash.ContainsKey(typeof(MonoTileObject)))
						loadedSet.Definitions.Add(typeof(MonoTileObject), assetHash[typeof(MonoTileObject)].definitions );
					else
						loadedSet.Definitions.Add(typeof(MonoTileObject), new Dictionary<Guid, DefinitionObject>());
						
					if(assetHash.ContainsKey(typeof(MultiTileObject)))
						loadedSet.Definitions.Add(typeof(MultiTileObject), assetHash[typeof(MultiTileObject)].definitions );	
					else
						loadedSet.Definitions.Add(typeof(MultiTileObject), new Dictionary<Guid, DefinitionObject>());
						
						
					if(assetHash.ContainsKey(typeof(TileGroup)))
						loadedSet.Definitions.Add(typeof(TileGroup), assetHash[typeof(TileGroup)].definitions );	
					else
						loadedSet.Definitions.Add(typeof(TileGroup), new Dictionary<Guid, DefinitionObject>());	
					
					return loadedSet;
				}
				else
				{
					LogError("Can't locate any assets belonging to tile set named ' "
						+ tileSetName + "'. Load Failed!", "1000");
					return null;
				}
			}

			public static RepTileAsset TryLoadAsset(string tileSetName, Type definitionType)
			{
				string id = GetAssetName(tileSetName, definitionType);
				// Looks under the Resources root, since assetPath is empty; yields null when no
				// asset of that name exists or the asset is not a RepTileAsset.
				RepTileAsset loadedAsset = Resources.Load(assetPath + id) as RepTileAsset;
				
				return loadedAsset;
			}
			
			
			/// <summary>
			/// Builds "&lt;set name&gt;&lt;type name&gt;s", removing the first "RepTile." (ignoring
			/// case) and every "Object" from the type name. Example: set "Forest" with
			/// RepTile.MultiTileObject gives "ForestMultiTiles".
			/// </summary>
			public static string GetAssetName(string tileSetName, Type objectType)
			{
				string removeString = "RepTile.";
				string typeString = objectType.ToString();
				int loc = typeString.IndexOf(removeString, StringComparison.InvariantCultureIgnoreCase);
				if(loc != -1)
					typeString = typeString.Remove(loc, removeString.Length);
		
				typeString = typeString.Replace("Object","");
			
				string id = string.Empty;
				id = tileSetName + typeString + "s";

				return id;
			}
		}
	}
		
	[Serializable]
	internal class RepTileAsset : ScriptableObject 
	{	

		/// <summary>
		/// Serialized Guid strings; after loading, definitions is rebuilt from these and the
		/// subclass's parallel values list.
		/// </summary>
		[SerializeField][HideInInspector]
		protected List<string> keys;
		
		[NonSerialized] 
		public Dictionary<Guid, DefinitionObject> definitions = new Dictionary<Guid, DefinitionObject>();
		public virtual Type keyType
		{
			get {return null;}
    	}
	}
	
	
	[Serializable]
	internal class MonoTilesAsset : RepTileAsset, ISerializationCallbackReceiver
	{
		[SerializeField][HideInInspector]
		List<MonoTile> values;
		
		/// <summary>
		/// Flattens the dictionary into parallel lists so Unity can save it; entries that are not
		/// MonoTile are written as null values.
		/// </summary>
		public void OnBeforeSerialize()
		{
			keys = new List<string>();
			values = new List<MonoTile>();
			
			foreach(Guid id in definitions.Keys)
			{
				keys.Add( id.ToString());
   				values.Add(definitions[id] as MonoTile);
			}
		}
		
		/// <summary>
		/// Rebuilds the dictionary by position, relying on keys and values having the same length
		/// and order as OnBeforeSerialize wrote them.
		/// </summary>
		public void OnAfterDeserialize()
		{	
			definitions = new Dictionary<Guid, DefinitionObject>();
			
			for( int i = 0; i < keys.Count; i++)
			{
				definitions.Add(new Guid(keys[i]), values[i]);
			}
		}
	}
	
	[Serializable]
	internal class MultiTilesAsset : RepTileAsset, ISerializationCallbackReceiver
	{
		[SerializeField][HideInInspector]
		List<MultiTile> values;
		/// <summary>
		/// Same flattening scheme as MonoTilesAsset, for MultiTile definitions.
		/// </summary>
		public void OnBeforeSerialize()
		{
			keys = new List<string>();
			values = new List<MultiTile>();
			
			foreach(Guid id in definitions.Keys)
			{
				keys.Add( id.ToString());
   				values.Add(definitions[id] as MultiTile);
			}
		}
		
		public void OnAfterDeserialize()
		{
			definitions = new Dictionary<Guid, DefinitionObject>();
			
			for( int i = 0; i < keys.Count; i++)
			{
				definitions.Add(new Guid(keys[i]), values[i]);
			}
		}
	}
}
