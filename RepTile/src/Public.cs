/*
 * Exposes map queries and edits as static calls that take a Map. The cast overloads fill in
 * defaults (1000 units of distance, all layers) and forward to FieldOperations, while the cell
 * helpers read each layer's tiles keyed by int3 cell index. Removal helpers report every cell the
 * removed tiles covered, and the contiguous-region helpers flood-fill occupied cells through six
 * neighbour offsets. NewMapFromContiguous uses that fill to split a region off into a new map via
 * Core.Maps, and the remaining methods count occupied cells and convert between cell indices and
 * world points.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace RepTile 
{
	public static class Public
	{
		public static CastInfo GridCast(Map map, Ray ray)
		{
			return Utility.FieldOperations.DoGridCast(map, ray.origin, ray.direction);
		}
		
		public static CastInfo GridCast(Map map, Vector3 rayOrigin, Vector3 rayDirection)
		{
			return Utility.FieldOperations.DoGridCast(map, rayOrigin, rayDirection);
		}

		/// <summary>
		/// Holds the end point of the last TileCast; every TileCast overload overwrites it before
		/// casting.
		/// </summary>
		static Vector3 endPt;
		public static CastInfo TileCast(Map map, Vector3 rayOrigin, Vector3 rayDirection)
		{
			// The direction is not normalized, so distance scales with its length. Example:
			// direction (0,0,2) with the default 1000 puts the end point 2000 units away.
			endPt = rayOrigin + rayDirection * 1000; 
			return Utility.FieldOperations.DoTileCast(map, rayOrigin, endPt);
		}
		
		public static CastInfo TileCast(Map map, Vector3 rayOrigin, Vector3 rayDirection, int layerIndex)
		{
			endPt = rayOrigin + rayDirection * 1000; 
			return Utility.FieldOperations.DoTileCast(map, rayOrigin, endPt, layerIndex);
		}
		
		public static CastInfo TileCast(Map map, Vector3 rayOrigin, Vector3 rayDirection, float cutoffDistance)
		{
			endPt = rayOrigin + rayDirection * cutoffDistance; 
			return Utility.FieldOperations.DoTileCast(map, rayOrigin, endPt);
		}
		
		public static CastInfo TileCast(Map map, Vector3 rayOrigin, Vector3 rayDirection, float cutoffDistance, int layerIndex)
		{
			endPt = rayOrigin + rayDirection * cutoffDistance; 
			return Utility.FieldOperations.DoTileCast(map, rayOrigin, endPt, layerIndex);
		}
		
		public static CastInfo TileCast(Map map, Ray ray)
		{
			endPt = ray.origin + ray.direction * 1000; 
			return Utility.FieldOperations.DoTileCast(map, ray.origin, endPt);
		}
		
		public static CastInfo TileCast(Map map, Ray ray, float cutoffDistance)
		{
			endPt = ray.origin + ray.direction * cutoffDistance; 
			return Utility.FieldOperations.DoTileCast(map, ray.origin, endPt);
		}
		
		public static CastInfo TileCast(Map map, Ray ray, int layerIndex)
		{
			endPt = ray.origin + ray.direction * 1000; 
			return Utility.FieldOperations.DoTileCast(map, ray.origin, endPt, layerIndex);
		}
		
		public static CastInfo TileCast(Map map, Ray ray, float cutoffDistance, int layerIndex)
		{
			endPt = ray.origin + ray.direction * cutoffDistance; 
			return Utility.FieldOperations.DoTileCast(map, ray.origin, endPt, layerIndex);
		}
		
		public static CastInfo CompoundCast(Map map, Ray ray)
		{
			// Unlike TileCast, the distance is passed through here rather than turned into an end
			// point.
			return Utility.FieldOperations.DoCompoundCast(map, ray.origin, ray.direction, 1000);
		}
		
		public static CastInfo CompoundCast(Map map, Ray ray, float cutoffDistance)
		{
			return Utility.FieldOperations.DoCompoundCast(map, ray.origin, ray.direction, cutoffDistance);
		}
		
		public static CastInfo CompoundCast(Map map, Ray ray, int layerIndex)
		{
			return Utility.FieldOperations.DoCompoundCast(map, ray.origin, ray.direction, 1000, layerIndex);
		}
		
		public static CastInfo CompoundCast(Map map, Ray ray, float cutoffDistance, int layerIndex)
		{
			return Utility.FieldOperations.DoCompoundCast(map, ray.origin, ray.direction, cutoffDistance, layerIndex);
		}
		
		public static CastInfo CompoundCast(Map map, Vector3 rayOrigin, Vector3 rayDirection)
		{
			return Utility.FieldOperations.DoCompoundCast(map, rayOrigin, rayDirection, 1000);
		}
		public static CastInfo CompoundCast(Map map, Vector3 rayOrigin, Vector3 rayDirection, float cutoffDistance)
		{
			return Utility.FieldOperations.DoCompoundCast(map, rayOrigin, rayDirection, cutoffDistance);
		}
		
		public static CastInfo CompoundCast(Map map, Vector3 rayOrigin, Vector3 rayDirection, int layerIndex)
		{
			return Utility.FieldOperations.DoCompoundCast(map, rayOrigin, rayDirection, 1000, layerIndex);
		}
		public static CastInfo CompoundCast(Map map, Vector3 rayOrigin, Vector3 rayDirection, float cutoffDistance, int layerIndex)
		{
			return Utility.FieldOperations.DoCompoundCast(map, rayOrigin, rayDirection, cutoffDistance, layerIndex);
		}
		
		public static bool CellOccupied(Map map, int3 cellIndex)
		{
			// True if any layer holds a key at the cell, even when the stored tile is null.
			for( int i = 0; i < map.layerCollection.LayerList.Count; i++)
			{
				if(map.layerCollection.LayerList[i].tiles.ContainsKey(cellIndex))
					return true;
			}
			return false;
		}
		
		public static bool CellOccupied(Map map, int3 cellIndex, int layerIndex)
		{
	
			// An out-of-range layer index gives false rather than an exception;
			// GetGameObjectAtIndex relies on this to accept any layer index.
			if(map.layerCollection.LayerList.Count > layerIndex && layerIndex >= 0)
				if(map.layerCollection.LayerList[layerIndex].tiles.ContainsKey(cellIndex))
					return true;

			return false;
		}
		
		public static List<int3> RemoveAtIndex(Map map, int3 cellIndex)
		{
			List<int3> indices = new List<int3>();
			if(map == null)
				return indices;
					
					
			// For each occupied layer, reports every cell the tile covers, measured from its
			// pivot, and then removes the tile. A cell filled in two layers contributes both
			// tiles' cells, so the result can hold duplicates; a null entry is removed without
			// adding any cells.
			for( int j = 0; j < map.layerCollection.Count; j++)
			{
				if(map.layerCollection.LayerList[j].CellOccupied(cellIndex))
				{
					TileObject to = map.layerCollection.LayerList[j].tiles[cellIndex];
					if(to != null)
					{
						int3[] occ = map.layerCollection.LayerList[j].tiles[cellIndex]
							.GetOccupiedIndices(map.layerCollection.idMap.GetDefinition(to), to.GetPivotIndex(cellIndex));
							
						for(int i = 0; i < occ.Length; i++)
							indices.Add(occ[i]);
					}
					
					map.RemoveTileAPI(cellIndex, j);
				}
			}
			
			return indices;
		}
		
		public static List<int3> RemoveAtIndex(Map map, int3 cellIndex, int layerIndex)
		{
			List<int3> indices = new List<int3>();
			if(map == null)
				return indices;
			
			// Same as the all-layer version but limited to one layer; an empty cell returns an
			// empty list.
			if(map.CellOccupied(cellIndex, layerIndex))
			{
				TileObject to = map.layerCollection.LayerList[layerIndex].tiles[cellIndex];
				if(to != null)
				{
					int3[] occ = map.layerCollection.LayerList[layerIndex].tiles[cellIndex]
						.GetOccupiedIndices(map.layerCollection.idMap.GetDefinition(to), to.GetPivotIndex(cellIndex));
						
					for(int i = 0; i < occ.Length; i++)
						indices.Add(occ[i]);
				}
				
				map.RemoveTileAPI(cellIndex, layerIndex);
			}
			
			return indices;
		}
		
		
		public static GameObject GetGameObjectAtIndex(Map map, int3 cellIndex, int layerIndex)
		{
			if(CellOccupied(map, cellIndex, layerIndex))
			{
				if(map.layerCollection.LayerList[layerIndex].tiles[cellIndex] != null)
					return map.layerCollection.LayerList[layerIndex].tiles[cellIndex].GetGameObject(); 
			}

			return null;
		}
		
		public static GameObject[] GetGameObjectsAtIndex(Map map, int3 cellIndex)
		{
			GameObject[] tiles = new GameObject[0];
			GameObject o = null;
			
			// Returns at most one object per layer, in layer order; null tiles and tiles without a
			// GameObject are skipped.
			for( int i = 0 ; i < map.layerCollection.Count; i++)
			{
				if(map.layerCollection.LayerList[i].tiles.ContainsKey(cellIndex))
				{
					if(map.layerCollection.LayerList[i].tiles[cellIndex] != null)
					{
						o = map.layerCollection.LayerList[i].tiles[cellIndex].GetGameObject();
						if(o != null)
							Utility.ArrayUtility.Add(ref tiles, o);
					}
				}
			}
			
			return tiles;
		}
		
		/// <summary>
		/// Shared by the recursive fill. GetContiguousIndices swaps in a new list on each call, so
		/// a list returned earlier is not changed by later calls.
		/// </summary>
		private static System.Collections.Generic.List<int3> visitedIndices = new System.Collections.Generic.List<int3>();
		public static List<int3> GetContiguousIndices(Map map, int3 startIndex)
		{
			
			visitedIndices = new List<int3>();
			GetContiguousRecursive(map, startIndex);
			
			return visitedIndices;
		}
		
		/// <summary>
		/// Depth-first fill: an empty cell stops the walk, while an occupied one is recorded and
		/// each of its six neighbour offsets is tried unless already recorded. Empty neighbours are
		/// never recorded, so they may be tested again from other cells.
		/// </summary>
		static void GetContiguousRecursive(Map map, int3 cellIndex)
		{
			if(!CellOccupied(map, cellIndex))
				return;
			visitedIndices.Add(cellIndex);
			
			for(int i = 0; i < 6; i++)
			{
				if(visitedIndices.Contains(cellIndex + int3.adjacentIndices[i]))
					continue;
				else
					GetContiguousRecursive(map, cellIndex + int3.adjacentIndices[i]);
			}
			
		}
		
		public static Map NewMapFromContiguous(Map map, int3 startIndex)
		{
			if(map == null)
				return null;
			
			List<int3> newMapIndices = GetContiguousIndices(map, startIndex);
					
			return NewMapFromIndexList(map, newMapIndices);
		}
		
		public static Map NewMapFromIndexList(Map map, List<int3> indices)
		{
			if(map == null)
				return null;
			
			// Builds the new map from the source's tiles first, then clears those cells in every
			// layer of the source; the reverse order would leave nothing to copy.
			Map newMap = Core.Maps.CreateMapFromIndices(map, indices);
			
			for(int i = 0; i < map.layerCollection.Count; i++)
			{
				for( int j = 0; j < indices.Count; j++)
				{
					map.RemoveTileAPI(indices[j], i);
				}
			}
						
			return newMap;
		}
		
		public static List<List<int3>> GetContiguousRegions(Map map)
		{
			if(map == null)
				return new List<List<int3>>();
			
			List<int3> allIndices = new List<int3>();
			int3[] savedTiles;
			
			// Collects each occupied cell once, however many layers use it.
			for(int i = 0; i < map.layerCollection.Count; i++)
			{
				savedTiles = map.layerCollection.LayerList[i].TileKeys;
				for(int j = 0; j < savedTiles.Length; j++)
				{
					if(!allIndices.Contains(savedTiles[j]))
						allIndices.Add(savedTiles[j]);
				}
			}
			
			List<List<int3>> contiguousGroups = new List<List<int3>>();
			List<int3> checkedIndices = new List<int3>();
			
			// Each cell not yet checked starts a fill, and every filled cell is then marked
			// checked, so each region appears once. Example: with A and B adjacent and C apart,
			// the result is [[A, B], [C]] when A comes first.
			for(int i = 0; i < allIndices.Count; i++)
			{
				if(checkedIndices.Contains(allIndices[i]))
					continue;
					
				List<int3> contig = GetContiguousIndices(map, allIndices[i]);
				if(contig != null && contig.Count > 0)
				{
					contiguousGroups.Add(contig);
					checkedIndices.AddRange(contig);
				}
				
			}
			return contiguousGroups;
		}
		public static Vector3 FindCenterOfMass(Map map)
		{
			if(map == null)
				return Vector3.zero;
			
			List<int3> allIndices = new List<int3>();
			int3[] savedTiles;
			
			for(int i = 0; i < map.layerCollection.Count; i++)
			{
				savedTiles = map.layerCollection.LayerList[i].TileKeys;
				for(int j = 0; j < savedTiles.Length; j++)
				{
					if(!allIndices.Contains(savedTiles[j]))
						allIndices.Add(savedTiles[j]);
				}
			}
			
			if(allIndices.Count == 0)
				return Vector3.zero;
				
			// Averages the points IndexToVector gives, the same point CellIndexToWorldPoint
			// returns rather than the cell centre.
			Vector3 sum = Vector3.zero;
			for(int i = 0; i < allIndices.Count; i++)
			{
				sum += Utility.IndexToVector(allIndices[i], map);
			}	
			
			return new Vector3(sum.x / allIndices.Count, sum.y / allIndices.Count, sum.z / allIndices.Count);
		}
		
		/// <summary>
		/// Example: a cell filled in layers 0 and 1 plus another filled only in layer 0 counts as 3
		/// when overlapping and 2 when not.
		/// </summary>
		public static int GetTotalTileCount(Map map, bool countOverlapping)
		{
			if(countOverlapping)
				return TotalTileCountOverlapping(map);
			else
				return TotalTileCountNonOverlapping(map);
		}
		
		static int TotalTileCountOverlapping(Map map)
		{
			if(map == null)
				return 0;
			
			List<int3> allIndices = new List<int3>();
			int3[] savedTiles;
			
			for(int i = 0; i < map.layerCollection.Count; i++)
			{
				savedTiles = map.layerCollection.LayerList[i].TileKeys;
				allIndices.AddRange(savedTiles);
			}
			
			return allIndices.Count;
		}
		
		static int TotalTileCountNonOverlapping(Map map)
		{
			if(map == null)
				return 0;
			
			List<int3> allIndices = new List<int3>();
			int3[] savedTiles;
			
			for(int i = 0; i < map.layerCollection.Count; i++)
			{
				savedTiles = map.layerCollection.LayerList[i].TileKeys;
				for(int j = 0; j < savedTiles.Length; j++)
				{
					if(!allIndices.Contains(savedTiles[j]))
						allIndices.Add(savedTiles[j]);
				}
			}
			return allIndices.Count;
		}
		
		public static bool MapIsEmpty(Map map)
		{
			// A null map counts as empty.
			if(map == null)
				return true;
			
			if(map.layerCollection.isEmpty)
				return true;
			
			return false;
		}
		
		public static Vector3 CellIndexToWorldPoint(Map map, int3 cellIndex)
		{
			return Utility.IndexToVector(cellIndex, map);
		}
		
		public static Vector3 CellIndexCenterToWorldPoint(Map map, int3 cellIndex)
		{			
			// Adds half a cell, rotated with the map; the z offset also uses GridSize.x. With
			// GridSize (2, 1) the offset is (1, 0.5, 1) before rotation.
			return Utility.IndexToVector(cellIndex, map) + map.transform.rotation 
				* new Vector3(0.5f * map.GridSize.x, 0.5f * map.GridSize.y, 0.5f * map.GridSize.x);
		}
		
		public static int3 WorldPointToCellIndex(Map map, Vector3 worldPoint)
		{
			return Utility.VectorToIndex(worldPoint, map);
		}
		

	}
}
