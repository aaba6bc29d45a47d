/*
 * A Unity component that holds one tile map: grid settings, a layered collection of tile objects
 * keyed by cell, and the tile set that those objects' key bytes resolve against. Tiles enter
 * through PlaceTile, which clears the target cell and spawns prefab instances, and leave through
 * RemoveTile or RemoveTileAPI. When Awake runs on a map that has not been rebuilt since it was
 * loaded, it reloads the tile set and, through RebuildLayer, drops tiles whose definitions are
 * gone and re-adds each distinct tile at its pivot. Changing the grid size or the scaling flags
 * rescales every placed tile. Create makes either an empty map with a Default layer or one that
 * copies another map's tile-set mapping and layer names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace RepTile
{
    [Serializable]
    public class Map : MonoBehaviour, IComparable<Map>
    {
        /// <summary>
        /// Cell size in world units; setting it through GridSize rescales every placed tile.
        /// </summary>
        [SerializeField] private Vector2 gridSize = new Vector2(1, 1);
        [SerializeField] private string mapName = string.Empty;
        /// <summary>
        /// Set whenever tile scaling is refreshed; it is not serialized, so it starts true on every
        /// load.
        /// </summary>
        [NonSerialized]internal bool cursorUpdateFlag = true;
        [SerializeField] private int gridHeight = 0;
        [SerializeField] private int3 gridDirection = int3.up;
        [SerializeField] private bool scaleToGrid_Horizontal = true;
        [SerializeField] private bool scaleToGrid_Vertical = true;
        /// <summary>
        /// Holds the layers, each layer's cell-to-tile dictionary, and idMap, which resolves tile
        /// objects to tile-set definitions.
        /// </summary>
        [SerializeField] internal MapLayeredCollection layerCollection = new MapLayeredCollection();
        /// <summary>
        /// Can go out of range after layer edits; CurLayer resets it to 0 when that happens.
        /// </summary>
        [SerializeField] internal int curLayerIndex = 0;
        /// <summary>
        /// Not serialized, so every new or loaded instance starts false and its Awake rebuilds it;
        /// Rebuild sets it to true.
        /// </summary>
        [NonSerialized] internal bool rebuiltSinceDeserialize = false;
        /// <summary>
        /// When set, the automatic rebuild from Awake only reloads the tile set;
        /// ReloadAndRebuild(true) still rebuilds.
        /// </summary>
        [SerializeField] internal bool manualRebuild = false;
        [SerializeField] internal int creationIndex;

        /// <summary>
        /// One-shot switch read through RebuildNextAwakenedMap; the copying Create clears it so
        /// that the next Awake skips its rebuild.
        /// </summary>
        private static bool rebuildNextAwakenedMap = true;
        public int CompareTo(Map other)
        {
            // A null other sorts before every map.
            if (other == null)
                return 1;
            return creationIndex.CompareTo(other.creationIndex);
        }
        #region Properties
        internal string TileSetName
        {
            get
            {
                return layerCollection.idMap.tileSetName;
            }
        }
        internal Vector2 GridSize
        {
            get => gridSize;
            set
            {
                gridSize = value;
                UpdateTileScaling();
            }
        }
        internal string MapName
        { get => mapName; set => mapName = value; }
        internal int GridHeight { get => gridHeight; set => gridHeight = value; }
        internal int3 GridDirection { get => gridDirection; set => gridDirection = value; }
        internal bool ScaleToGrid_Horizontal
        {
            get => scaleToGrid_Horizontal;
            set
            {
                scaleToGrid_Horizontal = value;
                UpdateTileScaling();
            }
        }
        internal bool ScaleToGrid_Vertical
        {
            get => scaleToGrid_Vertical;
            set
            {
                scaleToGrid_Vertical = value;
                UpdateTileScaling();
            }
        }
        internal Vector3 TileScaling
        {
            get
            {
                float x = scaleToGrid_Horizontal ? GridSize.x : 1;
                float y = scaleToGrid_Vertical ? GridSize.y : 1;
                // The horizontal factor drives both x and z. Example: GridSize (2, 3) with both
                // flags on gives (2, 3, 2); with horizontal off it gives (1, 3, 1).
                return new Vector3(x, y, x);
            }
        }
        internal MapLayeredCollection.Layer CurLayer
        {
            get
            {
                if(layerCollection.LayerList.Count>0)
                {
                    // A stale index, such as 3 after the list has shrunk to 2 layers, falls back
                    // to layer 0 and stays there.
                    if (layerCollection.LayerList.Count <= curLayerIndex)
                        curLayerIndex = 0;

                    return layerCollection.LayerList[curLayerIndex];
                }
                else 
                    return null;
            }
        }
        #endregion

        private void Awake()
        {
            // Reading the property rearms the static switch, so a skip requested by Create affects
            // only this one Awake.
            if(RebuildNextAwakenedMap)
            if (!rebuiltSinceDeserialize)
            {
                ReloadAndRebuild(false);
            }
        }

        #region Public
        internal static Map Create(int creationIndex, Vector2 gridSize)
        {
            // Awake runs inside AddComponent, before any of the fields below are set.
            GameObject container = new GameObject("Reptile Map");

            Map map = container.AddComponent<Map>();
            map.creationIndex = creationIndex;
            map.GridSize = gridSize;
            // Replaces whatever collection existed at Awake, so the new map starts with exactly
            // one Default layer.
            map.layerCollection = new MapLayeredCollection();
            map.layerCollection.AddLayer("Default");
            map.hideFlags = HideFlags.HideInInspector;

            var mapInterface = container.AddComponent<MapInterface>();
            return map;
        }
        internal static bool RebuildNextAwakenedMap
        {
            get
            {
                // Read-and-reset: returns the current switch value and sets it back to true for
                // the next map.
                var value = rebuildNextAwakenedMap;
                rebuildNextAwakenedMap = true;
                return value;
            }
        }
        internal static Map Create(int creationIndex, Map sourceMap)
        {
            // Must come before AddComponent, because the new Map's Awake runs inside that call and
            // consumes the switch, so no reload runs against the still-empty collection.
            rebuildNextAwakenedMap = false;
            GameObject container = new GameObject("Reptile Map");

            Map map = container.AddComponent<Map>();
            map.creationIndex = creationIndex;
            map.GridSize = sourceMap.GridSize;
            // Copies the tile-set mapping and recreates the layers by name only; no tiles are
            // carried over.
            map.layerCollection.idMap = sourceMap.layerCollection.idMap.GetCopy();

            for (int i = 0; i < sourceMap.layerCollection.LayerList.Count; i++)
            {
                map.layerCollection.AddLayer(sourceMap.layerCollection.LayerList[i].LayerName);
            }
            map.hideFlags = HideFlags.HideInInspector;

            var mapInterface = container.AddComponent<MapInterface>();
            return map;
        }

        internal void AssignTileSet(string tileSetName, TileSet tileSetInstance)
        {
            layerCollection.idMap.tileSetName = tileSetName;
            layerCollection.idMap.tileSet = tileSetInstance;
        }

        internal void AddLayer()
        {
            layerCollection.AddLayer("Unnamed Layer");
        }

        internal void RemoveLayer(int layerIndex)
        {
            // Layer 0 can never be removed, and indices at or past the layer count are ignored.
            if (layerIndex != 0 && layerCollection.LayerList.Count > layerIndex)
            {
                layerCollection.RemoveLayer(layerIndex);

                //Decrement current layer if it's this or higher index
                if (layerCollection.LayerList.Count > 0)
                {
                    // Keeps the current layer pointing at the same layer when a lower one is
                    // removed. Example: layers 0–3 with current 2; removing 1 makes current 1, and
                    // removing 2 itself also drops current to 1.
                    if (layerIndex <= curLayerIndex)
                        curLayerIndex--;
                }
            }
        }

        internal void PlaceTile(int layerIndex, int3 cellIndex, TileObject tileObject, Guid referenceID)
        {
            if (layerCollection.LayerList.Count > layerIndex)
            {
                // An occupied cell is cleared first, so the new tile replaces the old one instead
                // of sitting on top of it.
                if (layerCollection.LayerList[layerIndex].tiles.ContainsKey(cellIndex))
                    if (layerCollection.LayerList[layerIndex].tiles[cellIndex] != null)
                        RemoveTile(cellIndex, layerIndex);

                layerCollection.AddTile(layerIndex, cellIndex, tileObject, referenceID);

                // Only prefab-backed tiles get a scene object, and it is spawned after the tile
                // has been added to the collection.
                if (tileObject is PrefabTileObject)
                {
                    var prefabTileObject = (PrefabTileObject)tileObject;
                    prefabTileObject.Spawn(layerCollection.idMap.GetDefinition(tileObject), this, cellIndex);
                }
            }
        }

        internal void RemoveTile(int3 cellIndex, int layerIndex)
        {
            // A missing layer or an empty cell makes this a no-op.
            if (layerCollection.LayerList.Count > layerIndex)
                if (layerCollection.LayerList[layerIndex].tiles.ContainsKey(cellIndex))
                {
                    layerCollection.RemoveTile(cellIndex, layerIndex, false);
                }
        }
        static bool removed = false;
        /// <summary>
        /// Does the same lookup as RemoveTile but passes true to the collection, and returns
        /// whether a tile was found and removed.
        /// </summary>
        internal bool RemoveTileAPI(int3 cellIndex, int layerIndex)
        {
            removed = false;
            if (layerCollection.LayerList.Count > layerIndex)
                if (layerCollection.LayerList[layerIndex].tiles.ContainsKey(cellIndex))
                {
                    layerCollection.RemoveTile(cellIndex, layerIndex, true);
                    removed = true;
                }
            return removed;
        }

        /// <summary>
        /// Precondition: layerIndex must name an existing layer, or the list indexer throws. Only
        /// the presence of the key counts, even when its entry is null.
        /// </summary>
        internal bool CellOccupied(int3 cellIndex, int layerIndex)
        {
            if (!layerCollection.LayerList[layerIndex].tiles.ContainsKey(cellIndex))
                return false;

            return true;
        }
        #endregion


        static int count = 0;
        /// <summary>
        /// Called from the GridSize and scaling setters. SetScale runs once per occupied cell, so a
        /// tile that spans several cells receives it several times.
        /// </summary>
        private void UpdateTileScaling()
        {
            cursorUpdateFlag = true;
            TileObject tileObject;
            for (int i = 0; i < layerCollection.LayerList.Count; i++)
            {
                DefinitionObject definition;
                count = layerCollection.LayerList[i].tiles.Keys.Count;
                // Iterates over a snapshot of the keys, so a change to the dictionary during
                // SetScale cannot invalidate an active enumeration.
                int3[] keys = new int3[count];
                layerCollection.LayerList[i].tiles.Keys.CopyTo(keys, 0);
                for (int k = 0; k < count; k++)
                {
                    tileObject = layerCollection.LayerList[i].tiles[keys[k]];
                    definition = layerCollection.idMap.GetDefinition(tileObject);
                    tileObject.SetScale(definition, this, keys[k]);
                }
            }
        }

        internal void ReloadAndRebuild(bool manual)
        {
            // The tile set is reloaded even when the rebuild is then skipped.
            ReloadTileSet();
            if (manualRebuild && !manual)
                return;
            Rebuild();
        }

        internal void ReloadTileSet()
        {
            layerCollection.idMap.tileSet = Core.TileSets.LoadRuntimeDefinitionsOnly(layerCollection.idMap.tileSetName);
        }

        /// <summary>
        /// Filled by Rebuild and read by RebuildLayer, so RebuildLayer depends on an earlier
        /// Rebuild in the same pass.
        /// </summary>
        Dictionary<Type, List<byte>> invalidBytes;
        internal void Rebuild()
        {
            // Gathered once, before any layer is processed, so every layer is checked against the
            // same set.
            invalidBytes = layerCollection.idMap.GetInvalidBytes();
            for (int i = 0; i < layerCollection.LayerList.Count; i++)
                RebuildLayer(i);
            layerCollection.idMap.DumpInvalidBytes();
            rebuiltSinceDeserialize = true;
        }

        internal void RebuildLayer(int layerIndex)
        {
            var layer = layerCollection.LayerList[layerIndex];

            //First we need to add unique objects from tiles
            int3[] keys = new int3[layer.tiles.Keys.Count];
            // The keys are copied first because tiles are removed inside the loop.
            layer.tiles.Keys.CopyTo(keys, 0);
            List<TileObject> uniqueObjects = new List<TileObject>();
            List<int3> indices = new List<int3>();

            Type t;
            TileObject tileObject;
            DefinitionObject definition;
            for (int i = 0; i < keys.Length; i++)
            {
                tileObject = layer.tiles[keys[i]];
                if (tileObject != null)
                {
                    t = tileObject.GetType();
                    // A tile whose key byte is marked invalid for its type is dropped.
                    if (invalidBytes.ContainsKey(t))
                        if (invalidBytes[t].Contains(tileObject.KeyByte))
                        {
                            layerCollection.RemoveTile(keys[i], layerIndex, false);
                            continue;
                        }
                    definition = layerCollection.idMap.GetDefinition(tileObject);
                    // A tile that the reloaded tile set cannot resolve is dropped as well.
                    if(definition == null)
                    {
                        layerCollection.RemoveTile(keys[i], layerIndex, false);
                        continue;
                    }

                    // A multi-cell tile sits under several keys as the same object, so it is kept
                    // only once, together with its pivot. Example: one tile covering three cells
                    // yields one entry and is re-added once.
                    if (!uniqueObjects.Contains(tileObject))
                    {
                        int3 index = tileObject.GetPivotIndex(keys[i]);
                        uniqueObjects.Add(tileObject);
                        indices.Add(index);
                    }
                }
                else
                    layerCollection.RemoveTile(keys[i], layerIndex, false);
            }


            //Clean up layer tile dictionary
            layer.tiles = new Dictionary<int3, TileObject>();

            //Recreate every unique object from the dictionary
            for (int i = 0; i < uniqueObjects.Count; i++)
            {
                // Each surviving tile is re-added at its pivot, and prefab tiles get a fresh scene
                // object.
                layerCollection.AddTileOnRebuild(layerIndex, indices[i], uniqueObjects[i]);
                if (uniqueObjects[i] is PrefabTileObject)
                {
                    var prefab = (PrefabTileObject)uniqueObjects[i];
                    prefab.Spawn(layerCollection.idMap.GetDefinition(uniqueObjects[i]), this, indices[i]);
                }
            }
        }


        internal void Clear()
        {
            layerCollection.Clear();
            layerCollection.idMap.ClearBytes();
            // Re-adding Default leaves the cleared map with one layer, the same as a newly created
            // map.
            layerCollection.AddLayer("Default");
        }
    }
}
