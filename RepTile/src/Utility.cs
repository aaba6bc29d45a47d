/*
 * Static helpers for a tile map on a grid whose cells are gridSize.x wide on x and z and
 * gridSize.y tall. They convert between points and cell indices, make random IDs, edit arrays by
 * reallocating them, find subclasses by reflection, pick with rays, build procedural meshes and
 * merge prefab meshes. Ray picking first meets a ray with the plane at the map's grid height, then
 * walks cells from the ray origin to that point and reports the first occupied tile, falling back
 * to the plane hit. The mesh builders keep working values in static fields and return one cached
 * mesh per shape, which the next call clears and refills, so callers that keep a mesh use the
 * GetMeshInstance copies. Prefab meshes are collected from a transform tree into world space,
 * moved by one position, rotation and scale, and joined through shared static buffers that each
 * collection resets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RepTile
{
	internal static class Utility
	{
		/// <summary>
		/// Scratch values that the conversion methods overwrite on each call instead of using
		/// locals; nothing reads them between calls.
		/// </summary>
		static Vector2 gridSize;
		static int3 returnIndex;
		static Vector3 returnVector;

		/// <summary>
		/// The point is first brought into the map's local space, so the map's position, rotation
		/// and scale are undone before dividing by the cell size.
		/// </summary>
		public static int3 VectorToIndex(Vector3 vector, Map map)
		{ 
			gridSize = map.GridSize; 
			vector = map.transform.InverseTransformPoint(vector);
			return VectorToIndex(vector, gridSize);
		}

		/// <summary>
		/// Works in grid-local space. Subtracting 0.5 before rounding maps a coordinate to the cell
		/// whose lower face lies below it: with gridSize.x = 1, x = 0.3 gives round(-0.2) = 0 and x
		/// = 1.7 gives round(1.2) = 1. A point exactly on a face lands on .5, where
		/// Mathf.RoundToInt returns the even integer, so x = 1.0 gives 0 and x = 2.0 gives 2.
		/// </summary>
		public static int3 VectorToIndex(Vector3 vector, Vector2 gridSize)
		{ 
			returnIndex.x = Mathf.RoundToInt(vector.x / gridSize.x - 0.5f);
			returnIndex.y = Mathf.RoundToInt(vector.y / gridSize.y - 0.5f);
			// z is divided by gridSize.x as well, because cells are square on the horizontal plane
			// and gridSize.y is only the cell height.
			returnIndex.z = Mathf.RoundToInt(vector.z / gridSize.x - 0.5f);
			return returnIndex;
		}

		/// <summary>
		/// Returns the world position of the cell's lower corner (index times cell size), not its
		/// centre; map.transform then applies position, rotation and scale.
		/// </summary>
		public static Vector3 IndexToVector(int3 index, Map map)
		{
			gridSize = map.GridSize;
			returnVector.x = index.x * gridSize.x;
			returnVector.y = index.y * gridSize.y;
			returnVector.z = index.z * gridSize.x;
			returnVector = map.transform.TransformPoint(returnVector);
			return returnVector;
		}
		
		/// <summary>
		/// Same corner, placed by an explicit rotation and then an offset, with no scaling: index
		/// (1,0,2) with gridSize (2,1) and identity rotation gives basePosition + (2,0,4).
		/// </summary>
		public static Vector3 IndexToVector(int3 index, Vector2 gridSize, Vector3 basePosition, Quaternion baseRotation)
		{
			returnVector.x = index.x * gridSize.x;
			returnVector.y = index.y * gridSize.y;
			returnVector.z = index.z * gridSize.x;
			returnVector = baseRotation * returnVector;
			returnVector += basePosition;
			return returnVector;
		}

		/// <summary>
		/// Grid-local corner position with no rotation or offset.
		/// </summary>
		public static Vector3 IndexToVector(int3 index, Vector2 gridSize)
		{
			returnVector = IndexToVector(index, gridSize, Vector3.zero, Quaternion.identity);
			return returnVector;
		}

		/// <summary>
		/// One cell's box in grid-local space, from index times size to one cell further on each
		/// axis; index (1,2,0) with gridSize (2,1) spans x 2..4, y 2..3 and z 0..2.
		/// </summary>
		public static Bounds IndexToBounds(int3 index, Vector2 gridSize)
		{
			return new Bounds() {
								xMin = index.x * gridSize.x, xMax = index.x * gridSize.x + gridSize.x,
								yMin = index.y * gridSize.y, yMax = index.y * gridSize.y + gridSize.y,
								zMin = index.z * gridSize.x, zMax = index.z * gridSize.x + gridSize.x };
		}
		
		/// <summary>
		/// Fills idLength random bytes, builds a Guid and recurses until the value is not in
		/// idCollection. The Guid byte-array constructor takes exactly 16 bytes and throws for any
		/// other length, so idLength must be 16.
		/// </summary>
		public static Guid GenerateID(int idLength, Guid[] idCollection)
		{
			byte[] idBytes = new byte[idLength];
			for (int i = 0; i < idBytes.Length; i++)
			{
				// The integer overload of Range excludes its upper bound, so each byte is drawn
				// from 0 to 254.
				idBytes[i] = (byte)UnityEngine.Random.Range(0, 255);
			}
			Guid id = new Guid(idBytes);

			// Each retry draws a completely fresh value, so recursion depth grows only with
			// consecutive collisions.
			if(GuidIsTaken(id, idCollection))
				id = GenerateID(idLength, idCollection);

			return id;
		}

		/// <summary>
		/// Linear scan comparing by value; empty slots are skipped, so a partly filled collection
		/// can be passed.
		/// </summary>
		static bool GuidIsTaken(Guid id, Guid[] idCollection)
		{
			for (int i = 0; i < idCollection.Length; i++)
			{
				if(idCollection[i]==Guid.Empty)
					continue;
				if(id == idCollection[i])
					return true;
			}
			return false;
		}

		/// <summary>
		/// Every operation builds a new array and hands it back through ref, so other references to
		/// the old array keep the old contents.
		/// </summary>
		public static class ArrayUtility
		{
			public static void Add<T>(ref T[] array, T item)
			{
				int arrayLength = array.Length;
				Array.Resize<T>(ref array, arrayLength + 1);
				// The old length is the index of the new last slot.
				array.SetValue(item, arrayLength);
			}

			/// <summary>
			/// Copies into an array one element longer. status becomes 1 once the loop reaches
			/// index, which shifts every later element right by one. Inserting x at 1 into [a,b,c]:
			/// i=0 copies a to 0, i=1 writes x to 1 and b to 2, i=2 copies c to 3, giving
			/// [a,x,b,c]. An index equal to the length appends; an index outside 0..length never
			/// writes the item and leaves the last slot at its default.
			/// </summary>
			public static void InsertAt<T>(ref T[] array, T item, int index)
			{
				int arrayLength = array.Length;
				T[] newArray = new T[arrayLength + 1];
				int status = 0;
				for (int i = 0; i < arrayLength + 1; i++)
				{
					if (i == index)
					{
						newArray.SetValue(item, i);
						status = 1;
					}
					// The loop runs one pass past the old length so an insert at the end is
					// reached; this guard keeps that extra pass from reading past the source.
					if (i < arrayLength)
						newArray.SetValue(array.GetValue(i), i + status);
				}
				array = newArray;
			}

			/// <summary>
			/// status turns to -1 at index, so every later element is written one slot left and the
			/// removed one is skipped: removing 1 from [a,b,c] gives [a,c]. An empty array is left
			/// as is. An index outside the array leaves status at 0, so the last element has no
			/// slot and SetValue throws.
			/// </summary>
			public static void RemoveAt<T>(ref T[] array, int index)
			{
				int arrayLength = array.Length;
				if (arrayLength == 0)
					return;
				T[] newArray = new T[arrayLength - 1];
				int status = 0;
				for (int i = 0; i < array.Length; i++)
				{
					if (i == index)
						status = -1;
					else
						newArray.SetValue(array.GetValue(i), i + status);
				}
				array = newArray;
			}

			/// <summary>
			/// Removes only the last slot holding item, since GetItemIndex reports the last match;
			/// nothing changes when item is absent.
			/// </summary>
			public static void Remove<T>(ref T[] array, T item) where T : class
			{
				int itemIndex = GetItemIndex<T>(ref array, item);
				if (itemIndex == -1)
					return;
				RemoveAt<T>(ref array, itemIndex);
			}

			/// <summary>
			/// toIndex counts positions after the removal: moving 0 to 2 in [a,b,c,d] first gives
			/// [b,c,d], then inserting at 2 gives [b,c,a,d].
			/// </summary>
			public static void MoveTo<T>(ref T[] array, int fromIndex, int toIndex)
			{
				T item = (T)array.GetValue(fromIndex);
				RemoveAt(ref array, fromIndex);
				InsertAt(ref array, item, toIndex);
			}

			/// <summary>
			/// 指定したインデックスのアイテムを配列の先頭に移動します。
			/// </summary>
			public static void MoveToFront<T>(ref T[] array, int index)
			{
				T item = (T)array.GetValue(index);
				RemoveAt(ref array, index);
				InsertAt(ref array, item, 0);
			}

			/// <summary>
			/// 指定したアイテムを配列の先頭に移動します。
			/// </summary>
			public static void MoveToFront<T>(ref T[] array, T item) where T : class
			{
				// Looks the item up by reference; an absent item leaves the array unchanged.
				int itemIndex = GetItemIndex<T>(ref array, item);
				if (itemIndex == -1)
					return;
				MoveToFront<T>(ref array, itemIndex);
			}

			/// <summary>
			/// 指定したアイテムを配列の最後に移動します。
			/// </summary>
			public static void MoveToEnd<T>(ref T[] array, T item) where T : class
			{
				int itemIndex = GetItemIndex<T>(ref array, item);
				if (itemIndex == -1)
					return;
				MoveToEnd<T>(ref array, itemIndex);
			}

			/// <summary>
			/// 指定したインデックスのアイテムを配列の最後に移動します。
			/// </summary>
			public static void MoveToEnd<T>(ref T[] array, int index)
			{
				// Add after RemoveAt puts the item at the new last index, so [a,b,c] with index 0
				// becomes [b,c,a].
				T item = (T)array.GetValue(index);
				RemoveAt(ref array, index);
				Add(ref array, item);
			}

			/// <summary>
			/// The class constraint makes == a reference comparison here. The loop does not stop at
			/// a match, so the last match wins: item a in [a,b,a] gives 2. Returns -1 when the item
			/// is absent.
			/// </summary>
			public static int GetItemIndex<T>(ref T[] array, T item) where T : class
			{
				int itemIndex = -1;
				for (int i = 0; i < array.Length; i++)
				{
					if ((T)array.GetValue(i) == item)
						itemIndex = i;
				}
				return itemIndex;
			}
		}


		public static class AssemblyUtility
		{
			/// <summary>
			/// ロードされているAssemblyから、指定したTypeの派生クラスを返します。
			/// </summary>
			/// <returns>The direct sub types.</returns>
			/// <param name="baseType">Base type.</param>
			public static Type[] LoadDirectSubTypes(Type baseType)
			{
				// Scans every type of every assembly loaded in the current AppDomain. IsSubclassOf
				// is true for descendants at any depth, abstract ones included, and false for
				// baseType itself. The result therefore holds every class below baseType, not only
				// direct children.
				Type[] myTypes = new Type[0];
				Assembly[] asmList = AppDomain.CurrentDomain.GetAssemblies();
				foreach(Assembly assembly in asmList)
				{
					Type[] typelist = assembly.GetTypes();
					foreach(Type type in typelist)
					{
						if (type.IsSubclassOf(baseType))
						{
							ArrayUtility.Add(ref myTypes, type);
						}
					}
				}
				return myTypes;
			}

			/// <summary>
			/// ロードされているAssemblyから、指定したTypeの派生クラスのうち最下層のサブクラスを返します。
			/// </summary>
			/// <returns>The extended sub types.</returns>
			/// <param name="baseType">Base type.</param>
			public static Type[] LoadExtendedSubTypes(Type baseType)
			{
				// The first pass keeps concrete classes derived from baseType at any depth. The
				// second pass keeps only those that no other collected class derives from. With
				// Base <- A <- B and Base <- C, all concrete, A is dropped because B derives from
				// it, leaving B and C. Abstract classes are never collected, so they never cause a
				// parent to be dropped.
				Type[] myTypes = new Type[0];
				Assembly[] asmList = AppDomain.CurrentDomain.GetAssemblies();

				foreach(Assembly assembly in asmList)
				{
					Type[] typelist = assembly.GetTypes();
					foreach(Type type in typelist)
					{
						if (type.IsSubclassOf(baseType) && !type.IsAbstract)
						{
							ArrayUtility.Add(ref myTypes, type);
						}
					}
				}

				Type[] buffer = new Type[0];
				foreach (var myType in myTypes)
				{
					bool hasExtendedSubtype = false;
					foreach(Type type in myTypes)
					{
						if(type.IsSubclassOf(myType) && type!=myType)
							hasExtendedSubtype = true;
					}
					if(!hasExtendedSubtype)
						ArrayUtility.Add(ref buffer, myType);
				}

				return buffer;
			}
		}
		
		public static class FieldOperations
		{
			/// <summary>
			/// Last results of the two stages of DoCompoundCast; each compound cast overwrites
			/// both.
			/// </summary>
			static CastInfo hitInfo_GridCast = new CastInfo(false, int3.zero, int3.up);
			static CastInfo hitInfo_TileCast = new CastInfo(false, int3.zero, int3.up);

			/// <summary>
			/// Scratch values for the grid cast and the line-plane test, overwritten on each call.
			/// </summary>
			static Vector3 intersectPt;
			static bool success;
			static int3 index;
			static Vector3 gridCenter;
			static float length;
			static float dotNumerator;
			static float dotDenominator;
			static Vector3 vector;

			/// <summary>
			/// Holds whichever singleton ran the latest tile cast.
			/// </summary>
			static TileCast tileCastInstance;
			/// <summary>
			/// Walks the cells a segment passes through, one face crossing at a time, in the order
			/// the segment meets them (a 3D DDA over the grid). It stops at the first cell that
			/// CheckOccupied reports. Subclasses supply the start and end points through SetUp and
			/// provide the occupancy test.
			/// </summary>
			class TileCast
			{
				/// <summary>
				/// Length of the segment along each axis, in grid-local units.
				/// </summary>
				protected float distX;
				protected float distY;
				protected float distZ;
				protected float dt_dx;
				protected float dt_dy;
				protected float dt_dz;
				/// <summary>
				/// Step sign per axis: +1, -1, or 0 when the segment does not move on that axis.
				/// </summary>
				protected int x_increment;
				protected int y_increment;
				protected int z_increment;
				/// <summary>
				/// Value of t at the next face crossing on each axis; the smallest one decides
				/// which axis steps next.
				/// </summary>
				protected double t_next_x;
				protected double t_next_y;
				protected double t_next_z;
				protected int3 startIndex;
				protected int3 endIndex;
				/// <summary>
				/// Steps still to take. DoTileCast decrements this field itself, so SetUp must run
				/// before every cast.
				/// </summary>
				protected int totalNum = 1;
				int3 curIndex;
				/// <summary>
				/// Axis and sign of the step that entered curIndex, returned with a hit.
				/// </summary>
				int3 side;
				int nextCase;

				/// <summary>
				/// t runs from 0 at tStartPt to 1 at tEndPt. dt_dx is how much t grows per cell
				/// crossed on x. Example: gridSize.x = 1 and distX = 4 give dt_dx = 0.25. Starting
				/// at x = 0.3 in cell 0 and moving +x gives t_next_x = (0 + 1 - 0.3) / 4 =
				/// 0.175, the distance to the first face over the travel. On an axis with zero
				/// travel the division gives infinity, so that axis is
				/// never chosen.
				/// </summary>
				protected void SetUp(Vector2 gridSize, Vector3 tStartPt, Vector3 tEndPt, int3 startIndex, int3 endIndex)
				{
					this.startIndex = startIndex;
					this.endIndex = endIndex;

					distX = Mathf.Abs(tEndPt.x - tStartPt.x);
					distY = Mathf.Abs(tEndPt.y - tStartPt.y);
					distZ = Mathf.Abs(tEndPt.z - tStartPt.z);

					dt_dx = gridSize.x / distX;
					dt_dy = gridSize.y / distY;
					dt_dz = gridSize.x / distZ;

					//x increment and initial t value.
					// One step per cell boundary crossed: the start cell is not tested, so the
					// walk ends in the cell that holds the end point.
					totalNum = 0;
					if (distX == 0)
					{
						x_increment = 0;
						//In our case, this value won't be referred, but set it anyway.
						t_next_x = dt_dx;
					}
					else
					{
						if (tEndPt.x > tStartPt.x)
						{
							x_increment = 1;
							// Cells crossed on x: going from start cell 0 to end cell 2 adds 2.
							// The counts from all axes are summed, so start (0,0,0) to end (2,1,0)
							// takes 3 steps.
							totalNum += endIndex.x - startIndex.x;
							t_next_x = (startIndex.x * gridSize.x + gridSize.x - tStartPt.x) / distX;
						}
						else
						{
							x_increment = -1;
							totalNum += startIndex.x - endIndex.x;
							// Moving toward -x, the first face met is the cell's lower face:
							// starting at x = 0.3 toward x = -2.5 gives distX = 2.8 and t_next_x =
							// 0.3 / 2.8 ≈ 0.107.
							t_next_x = (tStartPt.x - startIndex.x * gridSize.x) / distX;
						}
					}
					// y increment
					if (distY == 0)
					{
						y_increment = 0;
						t_next_y = dt_dy;
					}
					else
					{
						if (tEndPt.y > tStartPt.y)
						{
							y_increment = 1;
							totalNum += endIndex.y - startIndex.y;
							t_next_y = (startIndex.y * gridSize.y + gridSize.y - tStartPt.y) / distY;
						}
						else
						{
							y_increment = -1;
							totalNum += startIndex.y - endIndex.y;
							t_next_y = (tStartPt.y - startIndex.y * gridSize.y) / distY;
						}
					}
					// z increment
					if (distZ == 0)
					{
						z_increment = 0;
						t_next_z = dt_dz;
					}
					else
					{
						if (tEndPt.z > tStartPt.z)
						{
							z_increment = 1;
							totalNum += endIndex.z - startIndex.z;
							// z again uses gridSize.x as its cell size, matching VectorToIndex.
							t_next_z = (startIndex.z * gridSize.x + gridSize.x - tStartPt.z) / distZ;
						}
						else
						{
							z_increment = -1;
							totalNum += startIndex.z - endIndex.z;
							t_next_z = (tStartPt.z - startIndex.z * gridSize.x) / distZ;
						}
					}
				}

				/// <summary>
				/// Starts at startIndex without testing it. For each remaining step it moves one
				/// cell along the axis whose face comes first, advances that axis's t by one cell
				/// and tests the new cell. Ties go to y, then x, then z, so a crossing exactly
				/// through an edge steps on y first.
				/// </summary>
				public CastInfo DoTileCast()
				{
					//origin of grid
					curIndex = startIndex;
					side = int3.zero;
					nextCase = 0;
					for (; totalNum > 0; totalNum--)
					{
						// determine where next intersection is
						if (t_next_y <= t_next_x && t_next_y <= t_next_z)
							nextCase = 1;
						else if (t_next_x <= t_next_y && t_next_x <= t_next_z)
							nextCase = 2;
						else if (t_next_z <= t_next_y && t_next_z <= t_next_x)
							nextCase = 3;
						else
							nextCase = 0;

						//Set side direction.
						side = int3.zero;
						// nextCase 0 arises only when every comparison above fails, as with a NaN
						// t value, and it ends the cast with no hit.
						switch (nextCase)
						{
							case (0):
								return new CastInfo();
							case (1):
								curIndex.y += y_increment;
								t_next_y += dt_dy;
								side.y += y_increment;
								break;
							case (2):
								curIndex.x += x_increment;
								t_next_x += dt_dx;
								side.x += x_increment;
								break;
							case (3):
								curIndex.z += z_increment;
								t_next_z += dt_dz;
								side.z += z_increment;
								break;
						}
						// The first occupied cell ends the walk and returns its index with the
						// step direction; cells beyond it are not visited.
						if (CheckOccupied(curIndex))
						{
							return new CastInfo(true, curIndex, side);
						}
					}
					// Reached when every step has been taken without finding an occupied cell; the
					// default CastInfo stands for no hit.
					return new CastInfo();
				}

				/// <summary>
				/// The base test reports nothing, so a plain TileCast never hits.
				/// </summary>
				protected virtual bool CheckOccupied(int3 index)
				{
					return false;
				}
			}


			/// <summary>
			/// Tests occupancy against the layers of a map.
			/// </summary>
			class TileCast_Map : TileCast
			{
				static TileCast_Map instance;
				[NonSerialized]
				Map map;
				/// <summary>
				/// Static, so it is shared by the single instance and overwritten by each SetVars.
				/// </summary>
				static int[] layerIndices;

				/// <summary>
				/// Created on first access and reused for every map cast, so its fields carry the
				/// map and layers of the last cast.
				/// </summary>
				public static TileCast_Map Instance
				{
					get
					{
						if (object.ReferenceEquals(instance, null))
							instance = new TileCast_Map();

						return instance;
					}
				}

				/// <summary>
				/// The DDA runs in map-local space. The t distances come from the local points, and
				/// the indices come from VectorToIndex, which also converts to local space, so both
				/// describe the same cells.
				/// </summary>
				public void SetVars(Map map, Vector3 startPt, Vector3 endPt, int[] tileCastLayerIndices)
				{
					this.map = map;
					layerIndices = tileCastLayerIndices;

					Vector3 tStartPt = map.transform.InverseTransformPoint(startPt);
					Vector3 tEndPt = map.transform.InverseTransformPoint(endPt);
					Vector2 gridSize = map.GridSize;

					int3 startIndex = Utility.VectorToIndex(startPt, map);
					int3 endIndex = Utility.VectorToIndex(endPt, map);

					SetUp(gridSize, tStartPt, tEndPt, startIndex, endIndex);
				}

				protected override bool CheckOccupied(int3 index)
				{
					// True when any listed layer holds a tile at index. Layer numbers below zero
					// or beyond LayerList are skipped rather than indexed. Only each layer's tiles
					// dictionary is consulted.
					for (int i = 0; i < layerIndices.Length; i++)
					{
						if(map.layerCollection.LayerList.Count > layerIndices[i] && layerIndices[i]>=0)
							if (map.layerCollection.LayerList[layerIndices[i]].tiles.ContainsKey(index))
								return true;
					}
					return false;
				}
			}

			/// <summary>
			/// Tests occupancy against a plain array of indices with no map transform, so the
			/// points are treated as already in grid space.
			/// </summary>
			class TileCast_IndexArray : TileCast
			{
				static TileCast_IndexArray instance;
				int3[] indexArray;

				public static TileCast_IndexArray Instance
				{
					get
					{
						if (object.ReferenceEquals(instance, null))
							instance = new TileCast_IndexArray();

						return instance;
					}
				}

				public void SetVars(int3[] indexArray, Vector2 gridSize, Vector3 startPt, Vector3 endPt)
				{
					this.indexArray = indexArray;

					int3 startIndex = Utility.VectorToIndex(startPt, gridSize);
					int3 endIndex = Utility.VectorToIndex(endPt, gridSize);

					SetUp(gridSize, startPt, endPt, startIndex, endIndex);
				}

				protected override bool CheckOccupied(int3 index)
				{
					// Linear search for each visited cell, so a cast costs cells visited times the
					// array length.
					for (int i = 0; i < indexArray.Length; i++)
					{
						if (indexArray[i] == index)
							return true;
					}
					return false;
				}
			}


			/// <summary>
			/// 全てのレイヤーにて、レイキャストによるタイルの検出を行います。
			/// </summary>
			/// <returns>The compound cast.</returns>
			/// <param name="map">Map.</param>
			/// <param name="rayOrigin">Ray origin.</param>
			/// <param name="rayDirection">Ray direction.</param>
			public static CastInfo DoCompoundCast(Map map, Vector3 rayOrigin, Vector3 rayDirection, float cutoffDistance)
			{
				return DoCompoundCast(map, rayOrigin, rayDirection, cutoffDistance, map.layerCollection.Keys);
			}

			/// <summary>
			/// 指定したレイヤーインデックスにて、レイキャストによるタイルの検出を行います。
			/// </summary>
			/// <returns>The compound cast.</returns>
			/// <param name="map">Map.</param>
			/// <param name="rayOrigin">Ray origin.</param>
			/// <param name="rayDirection">Ray direction.</param>
			/// <param name="layerIndex">Layer index.</param>
			public static CastInfo DoCompoundCast(Map map, Vector3 rayOrigin, Vector3 rayDirection, float cutoffDistance, int layerIndex)
			{
				return DoCompoundCast(map, rayOrigin, rayDirection, cutoffDistance, new int[] { layerIndex });
			}

			/// <summary>
			/// 指定したレイヤー群にて、レイキャストによるタイルの検出を行います。
			/// </summary>
			/// <returns>The compound cast.</returns>
			/// <param name="map">Map.</param>
			/// <param name="rayOrigin">Ray origin.</param>
			/// <param name="rayDirection">Ray direction.</param>
			/// <param name="layerIndex">Layer indices.</param>
			public static CastInfo DoCompoundCast(Map map, Vector3 rayOrigin, Vector3 rayDirection, float cutoffDistance, int[] layerIndices)
			{
				// The plane hit bounds the tile cast: tiles are searched only between the ray
				// origin and that point. When the plane is missed, LinePlaneIntersection still
				// supplies a point 300 units along the ray, and the tile cast runs over that
				// length.
				hitInfo_GridCast = DoGridCast(map, rayOrigin, rayDirection);
				hitInfo_TileCast = DoTileCast(map, rayOrigin, hitInfo_GridCast.intersectionPt, layerIndices);

				// A tile hit wins over the plane hit, because the walk stops at the first tile
				// before it reaches the plane.
				if (hitInfo_TileCast.hitSuccess)
					return hitInfo_TileCast;
				else if (hitInfo_GridCast.hitSuccess)
					return hitInfo_GridCast;
				else
					return new CastInfo();
			}

			/// <summary>
			/// 現在のグリッド高さでレイキャストを行い、交点のインデックスを返します。
			/// </summary>
			/// <returns>The grid cast.</returns>
			/// <param name="map">Map.</param>
			/// <param name="ray">Ray.</param>
			public static CastInfo DoGridCast(Map map, Vector3 rayOrigin, Vector3 rayDirection)
			{
				// The plane sits GridHeight cells above the map origin along the map's up axis,
				// lifted 0.01 so the hit falls just inside the cell at that height. On an unscaled
				// map with GridHeight 3 and cell height 1, the hit has local y 3.01 and
				// VectorToIndex gives round(2.51) = 3. Exactly on the face it would give
				// round(2.5), which rounds to the even 2.
				intersectPt = Vector3.zero;
				gridCenter = map.transform.position
								+ map.transform.up * (map.GridHeight * map.GridSize.y)
								+ map.transform.up * 0.01f;
				success = LinePlaneIntersection(out intersectPt, rayOrigin, rayDirection, map.transform.up, gridCenter);
				index = Utility.VectorToIndex(intersectPt, map);
				// Grid hits always report int3.up as the face direction.
				return new CastInfo(success, intersectPt, index, int3.up);
			}

			/// <summary>
			/// 指定した高さでグリッドのレイキャストを行い、交点のインデックスを返します。
			/// </summary>
			/// <returns>The grid cast.</returns>
			/// <param name="gridSize">Grid size.</param>
			/// <param name="gridVerticalPosition">Grid vertical position.</param>
			/// <param name="rayOrigin">Ray origin.</param>
			/// <param name="rayDirection">Ray direction.</param>
			public static CastInfo DoGridCast(Vector2 gridSize, int gridVerticalPosition, Vector3 rayOrigin, Vector3 rayDirection)
			{
				intersectPt = Vector3.zero;
				// Here the plane is horizontal in world space at y = gridVerticalPosition + 0.01.
				// The height is not multiplied by gridSize.y, and no map transform is applied.
				success = LinePlaneIntersection(out intersectPt, rayOrigin, rayDirection, Vector3.up, new Vector3(0, gridVerticalPosition + 0.01f, 0));
				index = Utility.VectorToIndex(intersectPt, gridSize);
				return new CastInfo(success, intersectPt, index, int3.up);
			}

			/// <summary>
			/// length is the ray parameter where linePoint + lineVec * length meets the plane. A
			/// zero denominator (a ray parallel to the plane) gives infinity or NaN from float
			/// division, not an exception, and the check below rejects it.
			/// </summary>
			static bool LinePlaneIntersection(out Vector3 intersectionPt, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
			{
				intersectionPt = Vector3.zero;
				dotNumerator = Vector3.Dot(planePoint - linePoint, planeNormal);
				dotDenominator = Vector3.Dot(lineVec, planeNormal);
				length = dotNumerator / dotDenominator;

				// length > 0 keeps only hits in front of the origin; a plane behind the ray or
				// parallel to it returns false.
				if (dotDenominator != 0 && length > 0)
				{
					vector = lineVec.normalized * length;
					intersectionPt = linePoint + vector;
					return true;
				}
				else 
				{
					// On failure a point 300 units along the ray is still written, and
					// DoCompoundCast uses it as the end of the tile cast.
					vector = lineVec.normalized * 300;
					intersectionPt = linePoint + vector;
					return false;
				}
			}

			/// <summary>
			/// 全てのレイヤーにて、指定したintのリストを使ってタイルキャストを行います。
			/// </summary>
			/// <returns>The tile cast.</returns>
			/// <param name="map">Map.</param>
			/// <param name="startPt">Start position.</param>
			/// <param name="endPt">End position.</param>
			public static CastInfo DoTileCast(Map map, Vector3 startPt, Vector3 endPt)
			{
				return DoTileCast(map, startPt, endPt, map.layerCollection.Keys);
			}

			/// <summary>
			/// 特定のレイヤーにて、指定したintのリストを使ってタイルキャストを行います。
			/// </summary>
			/// <returns>The tile cast.</returns>
			/// <param name="map">Map.</param>
			/// <param name="startPt">Start position.</param>
			/// <param name="endPt">End position.</param>
			/// <param name="layerIndex">Layer index.</param>
			public static CastInfo DoTileCast(Map map, Vector3 startPt, Vector3 endPt, int layerIndex)
			{
				return DoTileCast(map, startPt, endPt, new int[] {layerIndex});
			}

			/// <summary>
			/// 指定したマップ内の指定したインデックス群で、レイキャストを行います。
			/// 指定したレイヤーのマップオブジェクトに当たったら、そのインデックスと面の三次元方向を返します。
			/// </summary>
			/// <param name="startPt">Start position.</param>
			/// <param name="endPt">End position.</param>
			/// <param name="map">Map.</param>
			/// <param name="layerIndex">Layer index.</param>
			public static CastInfo DoTileCast(Map map, Vector3 startPt, Vector3 endPt, int[] layerIndices)
			{
				// Both overloads reuse one singleton. SetVars resets its state and DoTileCast then
				// consumes it, so the two calls must stay in this order.
				tileCastInstance = TileCast_Map.Instance;
				((TileCast_Map)tileCastInstance).SetVars(map, startPt, endPt, layerIndices);
				return tileCastInstance.DoTileCast();
			}

			/// <summary>
			/// 指定したIndex群でタイルキャストを行います。
			/// </summary>
			/// <returns>The tile cast.</returns>
			/// <param name="indexArray">Index array.</param>
			/// <param name="gridSize">Grid size.</param>
			/// <param name="startPt">Start position.</param>
			/// <param name="endPt">End position.</param>
			public static CastInfo DoTileCast(int3[] indexArray, Vector2 gridSize, Vector3 startPt, Vector3 endPt)
			{
				// Same order as the map overload, using the array-based singleton.
				tileCastInstance = TileCast_IndexArray.Instance;
				((TileCast_IndexArray)tileCastInstance).SetVars(indexArray, gridSize, startPt, endPt);
				return tileCastInstance.DoTileCast();
			}
		}


		/// <summary>
		/// メッシュに関するユーティリティ
		/// </summary>
		internal static class MeshUtility
		{
			/// <summary>
			/// Scratch arrays for GetMeshDuplicate. Each call replaces them with new arrays, so
			/// earlier duplicates keep their own data.
			/// </summary>
			static Vector3[] duplicateVerts;
			static int[] duplicateTris;
			static Vector3[] duplicateNorms;
			static Vector4[] duplicateTangs;
			static Vector2[] duplicateUV;
			/// <summary>
			/// Working state of CalculateTangents, kept in static fields; each call overwrites all
			/// of it.
			/// </summary>
			static int triangleCount;
			static int vertexCount;
			static Vector3[] tan1;
			static Vector3[] tan2;
			static Vector4[] tangents;
			static Vector3 sdir;
			static Vector3 tdir;
			static Vector3 n;
			static Vector3 t;
			static System.Int64 i1;
			static System.Int64 i2;
			static System.Int64 i3;
			static Vector3 v1;
			static Vector3 v2;
			static Vector3 v3;
			static Vector2 w1;
			static Vector2 w2;
			static Vector2 w3;
			static float x1;
			static float x2;
			static float y1;
			static float y2;
			static float z1;
			static float z2;
			static float s1;
			static float s2;
			static float t1;
			static float t2;
			static float div;
			static float r;
			static System.Int64 loopIndex = 0;

			/// <summary>
			/// Copies every channel into a new hidden mesh. The shape generators below return one
			/// cached mesh that the next call clears, so GetMeshInstance passes it through here to
			/// give the caller a mesh of its own. HideAndDontSave meshes are neither saved with the
			/// scene nor unloaded automatically, so the caller must destroy it.
			/// </summary>
			static Mesh GetMeshDuplicate(Mesh originalMesh)
			{
				duplicateVerts = new Vector3[originalMesh.vertices.Length];
				duplicateTris = new int[originalMesh.triangles.Length];
				duplicateNorms = new Vector3[originalMesh.normals.Length];
				duplicateTangs = new Vector4[originalMesh.tangents.Length];
				duplicateUV = new Vector2[originalMesh.uv.Length];
				originalMesh.vertices.CopyTo(duplicateVerts, 0);
				originalMesh.triangles.CopyTo(duplicateTris, 0);
				originalMesh.normals.CopyTo(duplicateNorms, 0);
				originalMesh.tangents.CopyTo(duplicateTangs, 0);
				originalMesh.uv.CopyTo(duplicateUV, 0);

				Mesh mesh = new Mesh();
				mesh.hideFlags = HideFlags.HideAndDontSave;
				// Vertices go in before triangles, because assigning triangles checks their
				// indices against the current vertex count.
				mesh.vertices = duplicateVerts;
				mesh.triangles = duplicateTris;
				mesh.normals = duplicateNorms;
				mesh.tangents = duplicateTangs;
				mesh.uv = duplicateUV;

				return mesh;
			}

			/// <summary>
			/// Returns a new hidden mesh whose triangles have their first two corners swapped,
			/// which reverses the winding so each face shows its front on the other side: (0,1,2)
			/// becomes (1,0,2). Vertices, normals and tangents are carried over unchanged.
			/// </summary>
			public static Mesh GetRewoundMesh(Mesh originalMesh)
			{
				Mesh mesh = new Mesh();
				mesh.hideFlags = HideFlags.HideAndDontSave;
				mesh.vertices = originalMesh.vertices;
				mesh.normals = originalMesh.normals;
				mesh.tangents = originalMesh.tangents;

				int[] buffer = originalMesh.triangles;
				int bufferLength = buffer.Length / 3;

				for (int i = 0; i < bufferLength; i++)
				{
					int j = buffer[i * 3];
					buffer[i * 3] = buffer[i * 3 + 1];
					buffer[i * 3 + 1] = j;
				}
				mesh.triangles = buffer;
				return mesh;
			}

			/// <summary>
			/// Computes per-vertex tangents from positions and UVs. Each triangle gives the
			/// directions in which u and v grow across it (sdir and tdir), and these are summed
			/// onto its three vertices. Each sum is then made perpendicular to the vertex normal,
			/// and w records whether the v direction agrees with cross(normal, tangent). triangles
			/// must hold whole triangles, and normals and uvs need an entry for every vertex index
			/// used.
			/// </summary>
			public static Vector4[] CalculateTangents(Vector3[] vertices, int[] triangles, Vector3[] normals, Vector2[] uvs)
			{
				triangleCount = triangles.Length;
				vertexCount = vertices.Length;
				tangents = new Vector4[vertexCount];
				tan1 = new Vector3[vertexCount];
				tan2 = new Vector3[vertexCount];

				for (loopIndex = 0; loopIndex < triangleCount; loopIndex += 3)
				{

					i1 = triangles[loopIndex];
					i2 = triangles[loopIndex + 1];
					i3 = triangles[loopIndex + 2];

					v1 = vertices[i1];
					v2 = vertices[i2];
					v3 = vertices[i3];

					w1 = uvs[i1];
					w2 = uvs[i2];
					w3 = uvs[i3];

					x1 = v2.x - v1.x;
					x2 = v3.x - v1.x;
					y1 = v2.y - v1.y;
					y2 = v3.y - v1.y;
					z1 = v2.z - v1.z;
					z2 = v3.z - v1.z;

					s1 = w2.x - w1.x;
					s2 = w3.x - w1.x;
					t1 = w2.y - w1.y;
					t2 = w3.y - w1.y;

					// A triangle with degenerate UVs has div = 0; r = 0 then makes it add nothing
					// instead of dividing by zero.
					div = s1 * t2 - s2 * t1;
					r = div != 0 ? 1.0f / div : 0.0f;

					// For corners (0,0,0), (1,0,0), (0,0,1) with UVs (0,0), (1,0), (0,1): x1 = 1,
					// z2 = 1, s1 = 1, t2 = 1 and the rest are 0, so div = 1, sdir = (1,0,0) and
					// tdir = (0,0,1).
					sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
					tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

					tan1[i1] += sdir;
					tan1[i2] += sdir;
					tan1[i3] += sdir;

					tan2[i1] += tdir;
					tan2[i2] += tdir;
					tan2[i3] += tdir;
				}

				for (loopIndex = 0; loopIndex < vertexCount; loopIndex++)
				{
					n = normals[loopIndex];
					t = tan1[loopIndex];

					// Gram-Schmidt: n is normalized, and t is made perpendicular to it and
					// normalized, so the xyz part of the tangent has unit length.
					Vector3.OrthoNormalize(ref n, ref t);

					tangents[loopIndex].x = t.x;
					tangents[loopIndex].y = t.y;
					tangents[loopIndex].z = t.z;

					// Continuing the example with normal up: cross((0,1,0),(1,0,0)) = (0,0,-1),
					// whose dot with tdir (0,0,1) is -1, so w = -1.
					tangents[loopIndex].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[loopIndex]) < 0.0f) ? -1.0f : 1.0f;
				}

				// A new array is made on each call, so returned tangents stay valid after later
				// calls even though the field is reused.
				return tangents;
			}
			
			public static class AssistPlane
			{
				/// <summary>
				/// One mesh reused across calls. Each GetMesh clears and refills it, so a reference
				/// returned earlier changes as well.
				/// </summary>
				static Mesh planeMesh;

				static int[] triangles = new int[] {
									0, 1, 2,
									2, 1, 3, };
				static Vector3[] normals = new Vector3[] {
									Vector3.up,
									Vector3.up,
									Vector3.up,
									Vector3.up,
				};
				static Vector2[] uvOffset;
				static Vector2 size;

				/// <summary>
				/// Builds a quad from four given corners: 0-1 and 0-2 are the two edges and 3 is
				/// the far corner, matching triangles (0,1,2) and (2,1,3). UVs count tiles along
				/// each edge: an edge 0-1 of length 4 with tileSize.x = 2 gives u from 0 to 2, so
				/// the texture repeats once per tile. Normals are always up.
				/// </summary>
				public static Mesh GetMesh(Vector3[] vertices, Vector3 direction, Vector2 tileSize)
				{
					size = new Vector2((vertices[0] - vertices[1]).magnitude, (vertices[0] - vertices[2]).magnitude);
					uvOffset = new Vector2[] {
									new Vector2(0f,0f),
									new Vector2(0f+(size.x/tileSize.x),0f),
									new Vector2(0f,0f+(size.y/tileSize.y)),
									new Vector2(0f+(size.x/tileSize.x),0f+(size.y/tileSize.y))
					};

					if (planeMesh == null)
					{
						planeMesh = new Mesh();
						planeMesh.hideFlags= HideFlags.HideAndDontSave;
					}

					// Clearing drops the old triangles before the new vertices go in, so the
					// vertex assignment is not checked against indices from a previous shape.
					planeMesh.Clear();
					planeMesh.vertices = vertices;
					planeMesh.triangles = triangles;
					planeMesh.uv = uvOffset;
					planeMesh.normals = normals;
					planeMesh.tangents = CalculateTangents(vertices, triangles, normals, uvOffset);

					return planeMesh;
				}
			}
			
			/// <summary>
			/// 平面メッシュ
			/// </summary>
			public static class Plane
			{
				/// <summary>
				/// Cached mesh and scratch corners shared by every GetMesh overload, all of which
				/// rebuild the same mesh.
				/// </summary>
				static Mesh planeMesh;
				static Vector3 LB = Vector3.zero;
				static Vector3 RB = Vector3.zero;
				static Vector3 RF = Vector3.zero;
				static Vector3 LF = Vector3.zero;
				static float xMin;
				static float xMax;
				static float zMin;
				static float zMax;
				static Vector2[] uvOffset;


				static int[] triangles = new int[] {
									0, 1, 2,
									2, 1, 3 };
				static Vector3[] normals = new Vector3[] {
									Vector3.up,
									Vector3.up,
									Vector3.up,
									Vector3.up,
				};

				/// <summary>
				/// Corner positions from the last base GetMesh call; the map overloads transform
				/// this array in place and assign it again.
				/// </summary>
				static Vector3[] vertices;

				/// <summary>
				/// 傾き考慮付平面メッシュインスタンス
				/// </summary>
				/// <param name="size"></param>
				/// <param name="position"></param>
				/// <param name="planeNormal"></param>
				/// <param name="tileSize"></param>
				/// <param name="map"></param>
				/// <returns></returns>
				public static Mesh GetMesh(Vector2 size, Vector3 position, Vector3 planeNormal, Vector2 tileSize, Map map)
				{
					// The base overload fills vertices and the cached mesh. The loop then rotates
					// that array about the map-local origin, not about position, before moving it
					// into world space. LookRotation turns local +z toward planeNormal.
					GetMesh(size, position, tileSize);

					for (int i = 0; i < vertices.Length; i++)
					{
						vertices[i] = Quaternion.LookRotation(planeNormal) * vertices[i];
						vertices[i] = map.transform.TransformPoint(vertices[i]);
					}
					// Editing the array does not change the mesh, so the transformed corners must
					// be assigned again.
					planeMesh.vertices = vertices;

					return planeMesh;
				}

				/// <summary>
				/// Same as above without rotation: the plane is built in map-local space and its
				/// corners are moved into world space.
				/// </summary>
				public static Mesh GetMesh(Vector2 size, Vector3 position, Vector2 tileSize, Map map)
				{
					GetMesh(size, position, tileSize);

					for (int i = 0; i < vertices.Length; i++)
					{
						vertices[i] = map.transform.TransformPoint(vertices[i]);
					}
					planeMesh.vertices = vertices;

					return planeMesh;
				}
					
				/// <summary>
				/// With textureOffset 0.5 the UVs shift back by half the plane, which puts the
				/// plane's centre at position divided by tileSize in UV space.
				/// </summary>
				public static Mesh GetMesh(Vector2 size, Vector3 position, Vector2 tileSize)
				{
					return GetMesh(size, position, tileSize, 0.5f);
				}

				/// <summary>
				/// 平面メッシュインスタンス
				/// </summary>
				/// <param name="size"></param>
				/// <param name="position"></param>
				/// <returns></returns>
				public static Mesh GetMesh(Vector2 size, Vector3 position, Vector2 tileSize, float textureOffset)
				{
					// Corners span size around position on x and z at height position.y, with
					// size.y as the depth along z. The order LB, RB, LF, RF matches triangles
					// (0,1,2) and (2,1,3).
					xMin = position.x - size.x * 0.5f;
					xMax = position.x + size.x * 0.5f;
					zMin = position.z - size.y * 0.5f;
					zMax = position.z + size.y * 0.5f;
					LB = new Vector3(xMin, position.y, zMax);
					RB = new Vector3(xMax, position.y, zMax);
					RF = new Vector3(xMax, position.y, zMin);
					LF = new Vector3(xMin, position.y, zMin);

					vertices = new Vector3[] { LB, RB, LF, RF };

					// Each UV is the corner's tile count, moved back by textureOffset of the plane
					// and forward by position in tiles, with z negated. For size (2,2), tileSize
					// (1,1), position (3,0,5) and offset 0.5, the shift is (-1,-1) + (3,-5) =
					// (2,-6), so vertex 0 gets (2,-6) and vertex 3 gets (4,-4). With offset 0.5
					// every corner gets u = x / tileSize.x and v = -z / tileSize.y, so textures
					// line up between planes.
					uvOffset = new Vector2[] {
									new Vector2(0f,0f)
										- new Vector2(textureOffset*(size.x/tileSize.x), textureOffset*(size.y/tileSize.y))
										+ new Vector2(position.x / tileSize.x,  - position.z / tileSize.y),
									new Vector2(0f+(size.x/tileSize.x),0f)
										- new Vector2(textureOffset*(size.x/tileSize.x), textureOffset*(size.y/tileSize.y))
										+ new Vector2(position.x / tileSize.x,  - position.z / tileSize.y),
									new Vector2(0f,0f+(size.y/tileSize.y))
										- new Vector2(textureOffset*(size.x/tileSize.x), textureOffset*(size.y/tileSize.y))
										+ new Vector2(position.x / tileSize.x,  - position.z / tileSize.y),
									new Vector2(0f+(size.x/tileSize.x),0f+(size.y/tileSize.y))
										- new Vector2(textureOffset*(size.x/tileSize.x), textureOffset*(size.y/tileSize.y))
										+ new Vector2(position.x / tileSize.x,  - position.z / tileSize.y)
					};

					if (planeMesh == null)
					{
						planeMesh = new Mesh();
						planeMesh.hideFlags = HideFlags.HideAndDontSave;
					}

					planeMesh.Clear();
					planeMesh.vertices = vertices;
					planeMesh.triangles = triangles;
					planeMesh.uv = uvOffset;
					planeMesh.normals = normals;
					planeMesh.tangents = CalculateTangents(vertices, triangles, normals, uvOffset);

					return planeMesh;
				}
			}

			/// <summary>
			/// 単純な平面メッシュ
			/// </summary>
			public static class SimplePlane
			{
				static Mesh simplePlaneMesh;
				static Vector3 LB = Vector3.zero;
				static Vector3 RB = Vector3.zero;
				static Vector3 RF = Vector3.zero;
				static Vector3 LF = Vector3.zero;
				static float xMin;
				static float xMax;
				static float zMin;
				static float zMax;


				static int[] triangles = new int[] {
					0, 1, 2,
					2, 1, 3, };
				static Vector3[] normals = new Vector3[] {
					Vector3.up,
					Vector3.up,
					Vector3.up,
					Vector3.up,
				};                

				//uv
				static Vector2 uvLT = new Vector2(0f, 0f);
				static Vector2 uvRT = new Vector2(1f, 0f);
				static Vector2 uvLB = new Vector2(0f, 1f);
				static Vector2 uvRB = new Vector2(1f, 1f);
				/// <summary>
				/// Fixed corner UVs, so one copy of the texture covers the whole quad whatever its
				/// size.
				/// </summary>
				static Vector2[] uv = new Vector2[] { uvLT, uvRT, uvLB, uvRB };

				static Vector3[] vertices;

				/// <summary>
				/// Copies of the cached plane, for callers that keep the mesh.
				/// </summary>
				public static Mesh GetMeshInstance(Vector2 size)
				{
					Mesh mesh = MeshUtility.GetMeshDuplicate(GetMesh(size));
					return mesh;
				}

				public static Mesh GetMeshInstance(Vector2 size, Vector3 normal)
				{
					Mesh mesh = MeshUtility.GetMeshDuplicate(GetMesh(size, normal));
					return mesh;
				}

				public static Mesh GetMesh(Vector2 size)
				{
					return GetMesh(size, Vector3.up);
				}

				/// <summary>
				/// Quad centred on the origin in the xz plane. FromToRotation(up, normal) is the
				/// shortest rotation taking up onto normal, so a normal of up leaves the corners
				/// unchanged.
				/// </summary>
				public static Mesh GetMesh(Vector2 size, Vector3 normal)
				{
					xMin = -(size.x * 0.5f);
					xMax = size.x * 0.5f;
					zMin = -(size.y * 0.5f);
					zMax = size.y * 0.5f;
					LB = new Vector3(xMin, 0, zMax);
					RB = new Vector3(xMax, 0, zMax);
					RF = new Vector3(xMax, 0, zMin);
					LF = new Vector3(xMin, 0, zMin);

					vertices = new Vector3[] { LB, RB, LF, RF };

					for (int i = 0; i < vertices.Length; i++)
					{
						vertices[i] = Quaternion.FromToRotation(Vector3.up, normal) * vertices[i];
					}

					if (simplePlaneMesh == null)
					{
						simplePlaneMesh = new Mesh();
						simplePlaneMesh.hideFlags = HideFlags.HideAndDontSave;
					}

					simplePlaneMesh.Clear();
					simplePlaneMesh.vertices = vertices;
					simplePlaneMesh.triangles = triangles;
					simplePlaneMesh.uv = uv;
					simplePlaneMesh.normals = normals;
					simplePlaneMesh.tangents = CalculateTangents(vertices, triangles, normals, uv);

					return simplePlaneMesh;
				}
			}

			/// <summary>
			/// 四角柱メッシュ
			/// </summary>
			public static class Cube
			{
				static Mesh cubeMesh;

				static Vector2[] uvOffset;

				/// <summary>
				/// Two triangles per face, (0,1,2) and (2,1,3), offset by four for each of the six
				/// faces.
				/// </summary>
				static int[] triangles = new int[] {
					0, 1, 2,2, 1, 3,
					4, 5, 6,6, 5, 7,
					8, 9, 10,10, 9, 11,
					12, 13, 14,14, 13, 15,
					16, 17, 18,18, 17, 19,
					20, 21, 22,22, 21, 23,
					};

				//uv
				static Vector2 lt = new Vector2(0f, 0f);
				static Vector2 rt = new Vector2(1f, 0f);
				static Vector2 lb = new Vector2(0f, 1f);
				static Vector2 rb = new Vector2(1f, 1f);
				static Vector2[] uv = new Vector2[] { lt, rt, lb, rb, lt, rt, lb, rb, lt, rt, lb, rb, lt, rt, lb, rb, lt, rt, lb, rb, lt, rt, lb, rb };
				/// <summary>
				/// Four vertices per face, so each face has its own flat normal. The face order is
				/// top, -z, +x, +z, -x, bottom, matching the vertex order in GetMesh.
				/// </summary>
				static Vector3[] normals = new Vector3[]{
									Vector3.up,Vector3.up,Vector3.up,Vector3.up,
									Vector3.back,Vector3.back,Vector3.back,Vector3.back,
									Vector3.right, Vector3.right, Vector3.right, Vector3.right,
									Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward,
									Vector3.left, Vector3.left, Vector3.left, Vector3.left,
									Vector3.down,Vector3.down,Vector3.down,Vector3.down
				};

				static Vector3[] vertices;
				static Vector3 LTB;
				static Vector3 RTB;
				static Vector3 RTF;
				static Vector3 LTF;
				static Vector3 LBB;
				static Vector3 RBB;
				static Vector3 RBF;
				static Vector3 LBF;

				public static Mesh GetMeshInstance(Bounds bounds)
				{
					Mesh mesh = MeshUtility.GetMeshDuplicate(GetMesh(bounds));
					return mesh;
				}
				
				/// <summary>
				/// In the corner names, L/R means x min/max, T/B means y max/min and the final B/F
				/// means z max/min. Each face lists its corners again so the 24 vertices can carry
				/// per-face normals and UVs. The cached mesh is rebuilt on each call.
				/// </summary>
				public static Mesh GetMesh(Bounds bounds)
				{
					LTB = new Vector3(bounds.xMin, bounds.yMax, bounds.zMax);
					RTB = new Vector3(bounds.xMax, bounds.yMax, bounds.zMax);
					RTF = new Vector3(bounds.xMax, bounds.yMax, bounds.zMin);
					LTF = new Vector3(bounds.xMin, bounds.yMax, bounds.zMin);
					LBB = new Vector3(bounds.xMin, bounds.yMin, bounds.zMax);
					RBB = new Vector3(bounds.xMax, bounds.yMin, bounds.zMax);
					RBF = new Vector3(bounds.xMax, bounds.yMin, bounds.zMin);
					LBF = new Vector3(bounds.xMin, bounds.yMin, bounds.zMin);
					vertices = new Vector3[] {
									LTB, RTB, LTF, RTF,
									LTF, RTF, LBF, RBF,
									RTF, RTB, RBF, RBB,
									RTB, LTB, RBB, LBB,
									LTB, LTF, LBB, LBF,
									LBF, RBF, LBB, RBB
					};

					uvOffset = new Vector2[] { lt,rt,lb,rb ,lt,rt,lb,rb,lt,rt,lb,rb,lt,rt,lb,rb,lt,rt,lb,rb,lt,rt,lb,rb};

					if (cubeMesh == null)
					{
						cubeMesh = new Mesh();
						cubeMesh.hideFlags = HideFlags.HideAndDontSave;
					}

					cubeMesh.Clear();
					cubeMesh.vertices = vertices;
					cubeMesh.triangles = triangles;
					cubeMesh.uv = uvOffset;
					cubeMesh.normals = normals;
					cubeMesh.tangents = CalculateTangents(vertices, triangles, normals, uv);

					return cubeMesh;
				}
			}

			/// <summary>
			/// 分割四角柱メッシュ
			/// </summary>
			public static class SlicedCube
			{
				static Vector3[] vertices;
				static Mesh slicedCubeMesh;
				/// <summary>
				/// Width of the border strip on each face. It is static, so GetMesh(bounds) uses
				/// whatever the map overload last set, or 0.25 before any call.
				/// </summary>
				static float unit = 0.25F;
				/// <summary>
				/// Index steps for one quad's six indices. Starting from the previous quad's last
				/// index, the steps +1,+1,+1,0,-1,+2 give (0,1,2),(2,1,3), then (4,5,6),(6,5,7) for
				/// the next quad.
				/// </summary>
				static int[] wind = {
					1,1,1,
					0,-1,2
				};
				static int triCount;
				static int index;
				static int windNumber;
				static int i = 0;

				static Vector3 LTB;
				static Vector3 LTB_1;
				static Vector3 LTB_2;
				static Vector3 LTB_3;
				static Vector3 LTB_4;
				static Vector3 LTB_5;
				static Vector3 LTB_6;
				static Vector3 RTB;
				static Vector3 RTB_1;
				static Vector3 RTB_2;
				static Vector3 RTB_3;
				static Vector3 RTB_4;
				static Vector3 RTB_5;
				static Vector3 RTB_6;
				static Vector3 RTF;
				static Vector3 RTF_1;
				static Vector3 RTF_2;
				static Vector3 RTF_3;
				static Vector3 RTF_4;
				static Vector3 RTF_5;
				static Vector3 RTF_6;
				static Vector3 LTF;
				static Vector3 LTF_1;
				static Vector3 LTF_2;
				static Vector3 LTF_3;
				static Vector3 LTF_4;
				static Vector3 LTF_5;
				static Vector3 LTF_6;
				static Vector3 LBB;
				static Vector3 LBB_1;
				static Vector3 LBB_2;
				static Vector3 LBB_3;
				static Vector3 LBB_4;
				static Vector3 LBB_5;
				static Vector3 LBB_6;
				static Vector3 RBB;
				static Vector3 RBB_1;
				static Vector3 RBB_2;
				static Vector3 RBB_3;
				static Vector3 RBB_4;
				static Vector3 RBB_5;
				static Vector3 RBB_6;
				static Vector3 RBF;
				static Vector3 RBF_1;
				static Vector3 RBF_2;
				static Vector3 RBF_3;
				static Vector3 RBF_4;
				static Vector3 RBF_5;
				static Vector3 RBF_6;
				static Vector3 LBF;
				static Vector3 LBF_1;
				static Vector3 LBF_2;
				static Vector3 LBF_3;
				static Vector3 LBF_4;
				static Vector3 LBF_5;
				static Vector3 LBF_6;

				static int[] triangles;
				static Vector2[] uv;

				//uv
				static Vector2 corner_lt = new Vector2(0f,0f);
				static Vector2 corner_rt = new Vector2(0.25f,0f);
				static Vector2 corner_lb = new Vector2(0f,0.25f);
				static Vector2 corner_rb = new Vector2(0.25f,0.25f);
				static Vector2 center_lt = new Vector2(0.25f,0.25f);
				static Vector2 center_rt = new Vector2(0.75f,0.25f);
				static Vector2 center_lb = new Vector2(0.25f,0.75f);
				static Vector2 center_rb = new Vector2(0.75f,0.75f);
				static Vector2 edge_lt = new Vector2(0.25f,0);
				static Vector2 edge_rt = new Vector2(0.75f,0);
				static Vector2 edge_lb = new Vector2(0.25f,0.25f);
				static Vector2 edge_rb = new Vector2(0.75f,0.25f);
				static Vector2[] faceUVs = {
					//A 0-5
					corner_lt,  corner_rt,  corner_lb,  corner_rb,  edge_lt,    edge_rt,    edge_lb,    edge_rb,    
					//B 6-11
					corner_rt,  corner_lt,  corner_rb,  corner_lb,  edge_rt,    edge_rb,    edge_lt,    edge_lb,    
					//C 12-17
					center_lt,  center_rt,  center_lb,  center_rb,  edge_lb,    edge_lt,    edge_rb,    edge_rt,    
					//D 18-23
					corner_lb,  corner_rb,  corner_lt,  corner_rt,  edge_lb,    edge_rb,    edge_lt,    edge_rt,    
					//E 24-29
					corner_rb,  corner_lb,  corner_rt,  corner_lt,  edge_lb,    edge_rb,    edge_lt,    edge_rt  };

				public static Mesh GetMesh(Bounds bounds, Map map)
				{
					// The border is a quarter of the cell width for cells wider than 0.5, and 0.25
					// otherwise: gridSize.x 2 gives 0.5, and gridSize.x 0.5 gives 0.25.
					unit = map.GridSize.x > 0.5F ? map.GridSize.x / 4f : 0.25F;

					GetMesh(bounds);

					// Only the map's rotation and position are applied, not its scale; vertices is
					// the array GetMesh just built, assigned again after the loop.
					for (i = 0; i < slicedCubeMesh.vertices.Length; i++)
					{
						vertices[i] = map.transform.rotation * vertices[i] + map.transform.position;
					}

					slicedCubeMesh.vertices = vertices;

					return slicedCubeMesh;
				}

				public static Mesh GetMeshInstance(Bounds bounds)
				{
					Mesh mesh = MeshUtility.GetMeshDuplicate(GetMesh(bounds));
					return mesh;
				}

				/// <summary>
				/// Splits each face of the box into a 3x3 grid of quads with border width unit:
				/// four corner squares, four edge strips and a centre. bounds must exceed 2 * unit
				/// on each axis for the centre quads to have positive size.
				/// </summary>
				public static Mesh GetMesh(Bounds bounds)
				{
					//Left top back
					LTB = new Vector3(bounds.xMin, bounds.yMax, bounds.zMax);
					// LTB_1 and LTB_3 step inward along x and z on the top face, LTB_2 is the
					// inset point between them, and LTB_5 steps down. LTB_4 and LTB_6 are the
					// insets on the two side faces. Each other corner follows the same pattern
					// toward the inside of the box.
					LTB_1 = LTB + new Vector3(unit, 0, 0);
					LTB_2 = LTB_1 + new Vector3(0, 0, -unit);
					LTB_3 = LTB + new Vector3(0, 0, -unit);
					LTB_4 = LTB_3 + new Vector3(0, -unit, 0);
					LTB_5 = LTB + new Vector3(0, -unit, 0);
					LTB_6 = LTB_5 + new Vector3(unit, 0, 0);

					//Right top back
					RTB = new Vector3(bounds.xMax, bounds.yMax, bounds.zMax);
					RTB_1 = RTB + new Vector3(0, 0, -unit);
					RTB_2 = RTB_1 + new Vector3(-unit, 0, 0);
					RTB_3 = RTB + new Vector3(-unit, 0, 0);
					RTB_4 = RTB_3 + new Vector3(0, -unit, 0);
					RTB_5 = RTB + new Vector3(0, -unit, 0);
					RTB_6 = RTB_5 + new Vector3(0, 0, -unit);

					//Right top forward
					RTF = new Vector3(bounds.xMax, bounds.yMax, bounds.zMin);
					RTF_1 = RTF + new Vector3(-unit, 0, 0);
					RTF_2 = RTF_1 + new Vector3(0, 0, unit);
					RTF_3 = RTF + new Vector3(0, 0, unit);
					RTF_4 = RTF_3 + new Vector3(0, -unit, 0);
					RTF_5 = RTF + new Vector3(0, -unit, 0);
					RTF_6 = RTF_5 + new Vector3(-unit, 0, 0);

					//left top forward
					LTF = new Vector3(bounds.xMin, bounds.yMax, bounds.zMin);
					LTF_1 = LTF + new Vector3(0, 0, unit);
					LTF_2 = LTF_1 + new Vector3(unit, 0, 0);
					LTF_3 = LTF + new Vector3(unit, 0, 0);
					LTF_4 = LTF_3 + new Vector3(0, -unit, 0);
					LTF_5 = LTF + new Vector3(0, -unit, 0);
					LTF_6 = LTF_5 + new Vector3(0, 0, unit);

					//Left bottom back
					LBB = new Vector3(bounds.xMin, bounds.yMin, bounds.zMax);
					LBB_1 = LBB + new Vector3(unit, 0, 0);
					LBB_2 = LBB_1 + new Vector3(0, unit, 0);
					LBB_3 = LBB + new Vector3(0, unit, 0);
					LBB_4 = LBB_3 + new Vector3(0, 0, -unit);
					LBB_5 = LBB + new Vector3(0, 0, -unit);
					LBB_6 = LBB_5 + new Vector3(unit, 0, 0);

					//Right bottom back
					RBB = new Vector3(bounds.xMax, bounds.yMin, bounds.zMax);
					RBB_1 = RBB + new Vector3(0, 0, -unit);
					RBB_2 = RBB_1 + new Vector3(0, unit, 0);
					RBB_3 = RBB + new Vector3(0, unit, 0);
					RBB_4 = RBB_3 + new Vector3(-unit, 0, 0);
					RBB_5 = RBB + new Vector3(-unit, 0, 0);
					RBB_6 = RBB_5 + new Vector3(0, 0, -unit);

					//Right bottom forward
					RBF = new Vector3(bounds.xMax, bounds.yMin, bounds.zMin);
					RBF_1 = RBF + new Vector3(-unit, 0, 0);
					RBF_2 = RBF_1 + new Vector3(0, unit, 0);
					RBF_3 = RBF + new Vector3(0, unit, 0);
					RBF_4 = RBF_3 + new Vector3(0, 0, unit);
					RBF_5 = RBF + new Vector3(0, 0, unit);
					RBF_6 = RBF_5 + new Vector3(-unit, 0, 0);

					//left bottom forward
					LBF = new Vector3(bounds.xMin, bounds.yMin, bounds.zMin);
					LBF_1 = LBF + new Vector3(0, 0, unit);
					LBF_2 = LBF_1 + new Vector3(0, unit, 0);
					LBF_3 = LBF + new Vector3(0, unit, 0);
					LBF_4 = LBF_3 + new Vector3(unit, 0, 0);
					LBF_5 = LBF + new Vector3(unit, 0, 0);
					LBF_6 = LBF_5 + new Vector3(0, 0, unit);

					// 54 quads of four vertices, nine per face, 216 vertices in all. Faces run in
					// the order top, -z side, +x side, +z side, -x side, bottom.
					vertices = new Vector3[] {
					LTB, LTB_1, LTB_3, LTB_2,
					LTB_1, RTB_3, LTB_2, RTB_2, 
					RTB_3, RTB, RTB_2, RTB_1, 
					LTB_3, LTB_2, LTF_1, LTF_2,
					LTB_2, RTB_2, LTF_2, RTF_2, 
					RTB_2, RTB_1, RTF_2, RTF_3, 
					LTF_1, LTF_2, LTF, LTF_3,
					LTF_2, RTF_2, LTF_3, RTF_1, 
					RTF_2, RTF_3, RTF_1, RTF, 
					LTF, LTF_3, LTF_5, LTF_4,
					LTF_3, RTF_1, LTF_4, RTF_6, 
					RTF_1, RTF, RTF_6, RTF_5, 
					LTF_5, LTF_4, LBF_3, LBF_4,
					LTF_4, RTF_6, LBF_4, RBF_2, 
					RTF_6, RTF_5, RBF_2, RBF_3, 
					LBF_3, LBF_4, LBF, LBF_5, 
					LBF_4, RBF_2, LBF_5, RBF_1, 
					RBF_2, RBF_3, RBF_1, RBF, 
					RTF, RTF_3, RTF_5, RTF_4,
					RTF_3, RTB_1, RTF_4, RTB_6, 
					RTB_1, RTB, RTB_6, RTB_5, 
					RTF_5, RTF_4, RBF_3, RBF_4,
					RTF_4, RTB_6, RBF_4, RBB_2, 
					RTB_6, RTB_5, RBB_2, RBB_3, 
					RBF_3, RBF_4, RBF, RBF_5, 
					RBF_4, RBB_2, RBF_5, RBB_1, 
					RBB_2, RBB_3, RBB_1, RBB,
					RTB, RTB_3, RTB_5, RTB_4,
					RTB_3, LTB_1, RTB_4, LTB_6, 
					LTB_1, LTB, LTB_6, LTB_5, 
					RTB_5, RTB_4, RBB_3, RBB_4, 
					RTB_4, LTB_6, RBB_4, LBB_2, 
					LTB_6, LTB_5, LBB_2, LBB_3, 
					RBB_3, RBB_4, RBB, RBB_5, 
					RBB_4, LBB_2, RBB_5, LBB_1, 
					LBB_2, LBB_3, LBB_1, LBB, 
					LTB, LTB_3, LTB_5, LTB_4,
					LTB_3, LTF_1, LTB_4, LTF_6,
					LTF_1, LTF, LTF_6, LTF_5,
					LTB_5, LTB_4, LBB_3, LBB_4,
					LTB_4, LTF_6, LBB_4, LBF_2,
					LTF_6, LTF_5, LBF_2, LBF_3,
					LBB_3, LBB_4, LBB, LBB_5,
					LBB_4, LBF_2, LBB_5, LBF_1,
					LBF_2, LBF_3, LBF_1, LBF,
					LBF, LBF_5, LBF_1, LBF_6, 
					LBF_5, RBF_1, LBF_6, RBF_6, 
					RBF_1, RBF, RBF_6, RBF_5, 
					LBF_1, LBF_6, LBB_5, LBB_6, 
					LBF_6, RBF_6, LBB_6, RBB_6, 
					RBF_6, RBF_5, RBB_6, RBB_1, 
					LBB_5, LBB_6, LBB, LBB_1, 
					LBB_6, RBB_6, LBB_1, RBB_5, 
					RBB_6, RBB_1, RBB_5, RBB,
					};

					// Six indices per quad of four vertices: 216 / 4 * 6 = 324.
					triCount = vertices.Length / 4 * 6;
					triangles = new int[triCount];
					// index starts at -1 so the first +1 from wind yields vertex 0.
					index = -1;
					windNumber = 0;
					for (i = 0; i < triCount; i++)
					{
						windNumber = wind[i % 6];
						index += windNumber;
						triangles[i] = index;
					}

					uv = new Vector2[vertices.Length];

					// uv takes entry i % 36, so the 36 vertices of each face read entries 0 to 35
					// and every face gets the same pattern.
					for (i = 0; i < uv.Length; i++)
					{
						uv[i] = faceUVs[i % 36];
					}

					if (slicedCubeMesh == null)
					{
						slicedCubeMesh = new Mesh();
						slicedCubeMesh.hideFlags = HideFlags.HideAndDontSave;
					}

					slicedCubeMesh.Clear();
					slicedCubeMesh.vertices = vertices;
					slicedCubeMesh.triangles = triangles;
					slicedCubeMesh.uv = uv;
					// Normals are recomputed from the triangles and must exist before
					// CalculateTangents reads slicedCubeMesh.normals. No vertex is shared between
					// quads, so each quad stays flat.
					slicedCubeMesh.RecalculateNormals();
					slicedCubeMesh.tangents = CalculateTangents(vertices, triangles, slicedCubeMesh.normals, uv);
					return slicedCubeMesh;
				}
			}
		}
		
		public static class PrefabUtility
		{
			/// <summary>
			/// Merge buffers for GetTileMesh. GetMeshesRecursive resets them to empty, and
			/// GetTileMesh then appends each collected mesh.
			/// </summary>
			static Vector3[] verts = new Vector3[0];
			static int[] tris = new int[0];
			static Vector2[] uvs = new Vector2[0];
			static Vector4[] tangs = new Vector4[0];
			static Vector3[] norms = new Vector3[0];
			static Vector3[] duplicateVerts;
			static int[] duplicateTris;
			static Vector3[] duplicateNorms;
			static Vector4[] duplicateTangs;
			static Vector2[] duplicateUV;
			
			/// <summary>
			/// Builds one mesh per placed tile of the group, layer by layer. Single tiles go
			/// through their own GetMesh at their index and are skipped when their definition is
			/// missing; multi-tiles follow at their pivot index. An empty array comes back when the
			/// group has no tile set after RefreshTileSet.
			/// </summary>
			public static Mesh[] GetTileGroupMesh(TileGroup tileGroup, Map map)
			{
				tileGroup.RefreshTileSet();
				
				if (tileGroup.TileCollection.idMap.tileSet == null)
					return new Mesh[0];
					
				LayeredTileObjectCollection collection = tileGroup.TileCollection;
				int[] hashIndices = collection.LayerHashKeys;
				List<Mesh> meshList = new List<Mesh>();

				for (int h = 0; h < hashIndices.Length; h++)
				{
					LayeredTileObjectCollection.Layer layer = collection.LayerHash[hashIndices[h]];
					int3[] indices = layer.TileKeys;

					TileObject tile;
					DefinitionObject definition;
					for (int i = 0; i < indices.Length; i++)
					{
						tile = layer.tiles[indices[i]];

						definition = collection.idMap.GetDefinition(tile);
						if (definition == null)
							continue;

						Mesh mesh = tile.GetMesh(definition, map, indices[i]);

						if (mesh != null)
							meshList.Add(mesh);
					}



					for (int j = 0; j < layer.multiTiles.Count; j++)
					{
						tile = layer.multiTiles[j];

						definition = collection.idMap.GetDefinition(tile);

						// Each multi-tile entry is cast to both PrefabTileObject and
						// MultiTileObject, so every entry must be of a type that is both.
						Mesh mesh = ((PrefabTileObject)tile).GetMesh(definition, map, ((MultiTileObject)tile).PivotIndex);
						if (mesh != null)
							meshList.Add(mesh);
					}
				}
				Mesh[] meshArray = new Mesh[meshList.Count];
				for (int i = 0; i < meshArray.Length; i++)
				{
					meshArray[i] = meshList[i];
				}

				return meshArray;
			}

			/// <summary>
			/// Places the prefab mesh at the cell's lower corner plus the anchor's pivot offset in
			/// grid units, turned rotationFlag quarter turns about y. Flag 3 gives 270 degrees, and
			/// a pivot offset of (0.5,0,0.5) on a 2x1 grid adds (1,0,1). The scale comes from
			/// map.TileScaling times the flip's scale offset.
			/// </summary>
			public static Mesh GetPrefabTileObjectMesh(PrefabTile definition, PrefabTileObject tileObject, Map map, int3 positionIndex)
			{
				GameObject prefab = definition.Prefab;
				byte rotationFlag = tileObject.rotationFlag;
				byte flipMask = tileObject.flipMask;
				PrefabAnchor anchor = definition.anchor;

				Vector3 position = new Vector3(positionIndex.x * map.GridSize.x, positionIndex.y * map.GridSize.y, positionIndex.z * map.GridSize.x);

				Vector3 pivotOffset = PrefabAnchor.GetRotatedPivotOffset(anchor, rotationFlag, flipMask);

				pivotOffset = Vector3.Scale(pivotOffset, new Vector3(map.GridSize.x, map.GridSize.y, map.GridSize.x));

				position += pivotOffset;

				Quaternion rotation = Quaternion.AngleAxis(rotationFlag * 90, Vector3.up);


				return GetTileMesh(prefab, map, position, rotation, PrefabAnchor.GetScaleOffset((FlipMask)flipMask));
			}
			
			


			/// <summary>
			/// Same placement as GetPrefabTileObjectMesh, driven by a grid size instead of a map.
			/// </summary>
			public static Mesh GetTileMesh(GameObject prefab, Vector2 gridSize, PrefabAnchor anchor, int3 positionIndex, byte rotationFlag, byte flipMask)
			{
				Vector3 tileScaling = new Vector3(gridSize.x, gridSize.y, gridSize.x);
				Vector3 scaleOffset = PrefabAnchor.GetScaleOffset((FlipMask)flipMask);
				tileScaling = Vector3.Scale(tileScaling, scaleOffset);

				// The cell and the pivot take the grid size unflipped; the flip only mirrors the mesh.
				Vector3 position = new Vector3(positionIndex.x * gridSize.x, positionIndex.y * gridSize.y, positionIndex.z * gridSize.x);

				Vector3 pivotOffset = PrefabAnchor.GetRotatedPivotOffset(anchor, rotationFlag, flipMask);

				pivotOffset = Vector3.Scale(pivotOffset, new Vector3(gridSize.x, gridSize.y, gridSize.x));

				position += pivotOffset;

				Quaternion rotation = Quaternion.AngleAxis(rotationFlag * 90, Vector3.up);


				return GetTileMesh(prefab, tileScaling, position, rotation);
			}
			
			/// <summary>
			/// This overload and the three after it build the prefab mesh at the origin with no
			/// rotation, scaled by map.TileScaling and, where a flip mask is given, by the flip's
			/// scale offset.
			/// </summary>
			public static Mesh GetTileMesh(MonoTile tile, byte flipMask, Map map)
			{
				return GetTileMesh(tile.Prefab, map, Vector3.zero, Quaternion.identity, PrefabAnchor.GetScaleOffset((FlipMask)flipMask));
			}
			
			public static Mesh GetTileMesh(MultiTile tile, byte flipMask, Map map)
			{
				return GetTileMesh(tile.Prefab, map, Vector3.zero, Quaternion.identity, PrefabAnchor.GetScaleOffset((FlipMask)flipMask));
			}
			
			public static Mesh GetTileMesh(MonoTile tile, Map map)
			{
				return GetTileMesh(tile.Prefab, map, Vector3.zero, Quaternion.identity, Vector3.one);
			}
			
			public static Mesh GetTileMesh(MultiTile multiTile, Map map)
			{
				return GetTileMesh(multiTile.Prefab, map, Vector3.zero, Quaternion.identity, Vector3.one);
			}

			/// <summary>
			/// Cell-sized scale with no flip, offset or rotation.
			/// </summary>
			public static Mesh GetTileMesh(GameObject prefab, Vector2 gridSize)
			{
				return GetTileMesh(prefab, new Vector3(gridSize.x, gridSize.y, gridSize.x), Vector3.zero, Quaternion.identity);
			}

			public static Mesh GetTileMesh(GameObject prefab, Map map, Vector3 positionOffset, Quaternion rotationOffset, Vector3 scaleOffset)
			{
				return GetTileMesh(prefab, Vector3.Scale(map.TileScaling, scaleOffset), positionOffset, rotationOffset);
			}

			/// <summary>
			/// Flattens every MeshFilter under prefab into one hidden mesh. It collects copies in
			/// world space, maps them through the TRS matrix (scale, then rotate, then translate)
			/// and joins the vertex, triangle, UV, normal and tangent arrays. A null prefab yields
			/// an empty mesh. Every merged mesh needs UVs and normals for each vertex, since
			/// CalculateTangents indexes them per vertex.
			/// </summary>
			public static Mesh GetTileMesh(GameObject prefab, Vector3 tileScaling, Vector3 positionOffset, Quaternion rotationOffset)
			{

				Mesh mesh = new Mesh();
				mesh.hideFlags = HideFlags.HideAndDontSave;

				if (prefab == null)
				{
					return mesh;
				}

				// Moves the prefab's root to the origin, writing to the prefab object itself, so
				// the world-space positions gathered below are relative to the root.
				prefab.transform.position = Vector3.zero;

				// Must come before any appending, because this call empties the shared merge
				// buffers.
				List<MeshInfo> meshList = GetMeshesRecursive(prefab.transform);

				int vLength = 0;


				Matrix4x4 localMatrix = Matrix4x4.TRS(positionOffset, rotationOffset, tileScaling);

				for (int index = 0; index < meshList.Count; index++)
				{
					// temp is the number of vertices already merged and serves as the offset for
					// this mesh's triangle indices: if the first mesh has 4 vertices, the second
					// mesh's triangle (0,1,2) becomes (4,5,6).
					int temp = verts.Length;
					//add vertices
					Array.Resize(ref verts, verts.Length + meshList[index].verts.Length);
					meshList[index].verts.CopyTo(verts, temp);
					//translate vertices
					for (int i = temp; i < verts.Length; i++)
					{
						verts[i] = localMatrix.MultiplyPoint(verts[i]);
					}

					vLength = tris.Length;
					//add triangles
					Array.Resize(ref tris, tris.Length + meshList[index].tris.Length);
					meshList[index].tris.CopyTo(tris, vLength);
					//offset triangles
					for (int i = vLength; i < tris.Length; i++)
					{
						tris[i] += temp;
					}

					vLength = uvs.Length;
					//add uvs
					Array.Resize(ref uvs, uvs.Length + meshList[index].uvs.Length);
					meshList[index].uvs.CopyTo(uvs, vLength);


					// MultiplyVector rotates and scales the normals without translating them, and
					// they are renormalized after; this edits the MeshInfo's own copy.
					for (int i = 0; i < meshList[index].normals.Length; i++)
					{
						meshList[index].normals[i] = localMatrix.MultiplyVector(meshList[index].normals[i]).normalized;
					}

					vLength = norms.Length;
					//add normals
					Array.Resize(ref norms, norms.Length + meshList[index].normals.Length);
					meshList[index].normals.CopyTo(norms, vLength);

					vLength = tangs.Length;
					//add tangents
					Array.Resize(ref tangs, tangs.Length + meshList[index].tangents.Length);
					meshList[index].tangents.CopyTo(tangs, vLength);
				}

				mesh.vertices = verts;
				mesh.triangles = tris;
				mesh.uv = uvs;
				mesh.normals = norms;
				mesh.tangents = MeshUtility.CalculateTangents(verts, tris, norms, uvs);

				return mesh;
			}
			
			/// <summary>
			/// Depth-first: the node's own mesh copy comes first, then each child's list in child
			/// order. Every call, including each recursive one, resets the static merge buffers,
			/// which hold nothing yet while collection runs.
			/// </summary>
			static List<MeshInfo> GetMeshesRecursive(Transform transform)
			{
				List<MeshInfo> meshList = new List<MeshInfo>();
				verts = new Vector3[0];
				tris = new int[0];
				uvs = new Vector2[0];
				tangs = new Vector4[0];
				norms = new Vector3[0];

				MeshFilter mF = transform.GetComponent<MeshFilter>();

				if (mF != null && mF.sharedMesh != null)
				{
					// A copy, so converting its vertices below leaves the shared mesh untouched.
					MeshInfo meshInfo = GetMeshDuplicate(mF.sharedMesh);
					meshList.Add(meshInfo);
				}
				// The children's meshes come back in world space already, so only this transform's own
				// mesh is converted below.
				int ownMeshCount = meshList.Count;

				for (int i = 0; i < transform.childCount; i++)
				{
					Transform child = transform.GetChild(i);
					meshList.AddRange(GetMeshesRecursive(child));
				}

				//convert to world space
				for (int index = 0; index < ownMeshCount; index++)
				{
					for (int i = 0; i < meshList[index].verts.Length; i++)
					{
						// TransformPoint applies this node's full world transform, including every
						// parent's.
						meshList[index].verts[i] = transform.TransformPoint(meshList[index].verts[i]);
					}
				}
				return meshList;
			}

			/// <summary>
			/// Copies each channel into new arrays. The scratch fields get new arrays on every
			/// call, so each MeshInfo keeps its own.
			/// </summary>
			static MeshInfo GetMeshDuplicate(Mesh originalMesh)
			{
				duplicateVerts = new Vector3[originalMesh.vertices.Length];
				duplicateTris = new int[originalMesh.triangles.Length];
				duplicateNorms = new Vector3[originalMesh.normals.Length];
				duplicateTangs = new Vector4[originalMesh.tangents.Length];
				duplicateUV = new Vector2[originalMesh.uv.Length];
				originalMesh.vertices.CopyTo(duplicateVerts, 0);
				originalMesh.triangles.CopyTo(duplicateTris, 0);
				originalMesh.normals.CopyTo(duplicateNorms, 0);
				originalMesh.tangents.CopyTo(duplicateTangs, 0);
				originalMesh.uv.CopyTo(duplicateUV, 0);

				return new MeshInfo(duplicateVerts, duplicateTris, duplicateUV, duplicateNorms, duplicateTangs);
			}
			
			/// <summary>
			/// Builds a GameObject tree that previews a tile group: a new root plus one hidden
			/// instance per multi-tile and per single tile whose runtime type is exactly
			/// MonoTileObject, placed in grid space for gridSize. The root is created even when the
			/// group has no tile set, and is then returned empty.
			/// </summary>
			public static GameObject GetGroupPreviewObject(TileGroup tileGroup, Vector2 gridSize)
			{
				GameObject mother = new GameObject("groupPreviewObj");

				tileGroup.RefreshTileSet();
				
				if (tileGroup.TileCollection.idMap.tileSet == null)
					return mother;
				LayeredTileObjectCollection collection = (tileGroup.TileCollection);
				int[] hashIndices = collection.LayerHashKeys;

				for (int h = 0; h < hashIndices.Length; h++)
				{
					LayeredTileObjectCollection.Layer layer = collection.LayerHash[hashIndices[h]];

					int3[] indices = layer.TileKeys;


					for (int i = 0; i < indices.Length; i++)
					{
						// An exact type test, so types derived from MonoTileObject are skipped.
						if (layer.tiles[indices[i]].GetType() == typeof(MonoTileObject))
						{
							MonoTileObject monoTile = (MonoTileObject)layer.tiles[indices[i]];

							DefinitionObject definition = collection.idMap.GetDefinition(monoTile);

							if (definition == null)
								continue;
							// Definitions here must be PrefabTile, because the cast throws for any
							// other type.
							GameObject body = ((PrefabTile)definition).Prefab;

							if (body != null)
								AppendGroupSubObject(body, indices[i],monoTile.rotationFlag, 
								                     monoTile.flipMask, ((PrefabTile)definition).anchor, gridSize,mother.transform);
						}
					}

					for (int i = 0; i < layer.multiTiles.Count; i++)
					{
						MultiTileObject multiTile = layer.multiTiles[i];

						DefinitionObject definition = collection.idMap.GetDefinition(multiTile);

						if (definition == null)
							continue;
						GameObject body = ((PrefabTile)definition).Prefab;

						if (body != null)
							AppendGroupSubObject(body, multiTile.PivotIndex, multiTile.rotationFlag,
							                     multiTile.flipMask, ((PrefabTile)definition).anchor, gridSize,mother.transform);
					}
				}
				return mother;
			}

			/// <summary>
			/// Instantiates a hidden copy of prefab and sets its world pose: the cell's lower
			/// corner plus the anchor offset scaled to the cell, rotationFlag quarter turns about
			/// y, and cell-size scale mirrored by the flip. Index (1,0,2) on a (2,1) grid starts at
			/// (2,0,4).
			/// </summary>
			static void AppendGroupSubObject(GameObject prefab, int3 index, byte rotationFlag, byte flipMask, PrefabAnchor anchor, Vector2 gridSize, Transform parentTransform)
			{
				GameObject subObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
				subObject.hideFlags = HideFlags.HideAndDontSave;

				Vector3 tileScaling = new Vector3(gridSize.x, gridSize.y, gridSize.x);
				Vector3 position = Utility.IndexToVector(index, gridSize);
				Vector3 anchorOffset = PrefabAnchor.GetRotatedPivotOffset(anchor, rotationFlag, flipMask);
				position += Vector3.Scale(anchorOffset, tileScaling);

				subObject.transform.rotation = Quaternion.Euler(new Vector3(0, rotationFlag * 90, 0));
				subObject.transform.position = position;
				subObject.transform.localScale = Vector3.Scale(tileScaling, PrefabAnchor.GetScaleOffset((FlipMask)flipMask));
				// Parenting comes last. Assigning parent keeps the world position and rotation
				// just set, and a root at the origin with unit scale leaves the scale as given
				// too.
				subObject.transform.parent = parentTransform.transform;
			}

		}
	}
}
