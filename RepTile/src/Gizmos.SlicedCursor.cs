/*
 * Draws a box cursor covering two grid cells and everything between them. Each Render converts
 * both cell indices to bounds and picks a material. SortBounds then merges the two boxes into the
 * shared min and max fields, and Conclude builds the mesh and draws it immediately. All state is
 * static and is overwritten on every call.
 */
using static RepTile.Utility;
using UnityEngine;

namespace RepTile
{
    static partial class Gizmos
    {
        public static class SlicedCursor
        {

            static Mesh cursorMesh;
            static Bounds cursorBounds;
            static Material cursorMaterial;

            static Bounds bounds1, bounds2;
            static float xMin, xMax, yMin, yMax, zMin, zMax;



            /// <summary>
            /// Uses the shared sliced-cursor material, while the other overloads take one from the
            /// caller.
            /// </summary>
            public static void Render(int3 index1, int3 index2, Map map)
            {
                bounds1 = Utility.IndexToBounds(index1, map.GridSize);
                bounds2 = Utility.IndexToBounds(index2, map.GridSize);
                cursorMaterial = Materials.SlicedCursorMaterial;

                SortBounds();
                Conclude(map.transform.position, map.transform.rotation);

            }

            public static void Render(int3 index1, int3 index2, Map map, Material material)
            {
                bounds1 = Utility.IndexToBounds(index1, map.GridSize);
                bounds2 = Utility.IndexToBounds(index2, map.GridSize);
                cursorMaterial = material;

                SortBounds();
                Conclude(map.transform.position, map.transform.rotation);
            }

            /// <summary>
            /// There is no map here, so the box is drawn at the origin with no rotation.
            /// </summary>
            public static void Render(int3 index1, int3 index2, Vector2 gridSize, Material material)
            {
                bounds1 = Utility.IndexToBounds(index1, gridSize);
                bounds2 = Utility.IndexToBounds(index2, gridSize);
                cursorMaterial = material;

                SortBounds();
                Conclude(Vector3.zero, Quaternion.identity);
            }

            /// <summary>
            /// Takes the component-wise union, so the order of the two indices does not matter.
            /// Example: bounds1 x from 2 to 3 and bounds2 x from 0 to 1 give xMin 0 and xMax 3.
            /// </summary>
            static void SortBounds()
            {
                xMin = bounds1.xMin < bounds2.xMin ? bounds1.xMin : bounds2.xMin;
                xMax = bounds1.xMax > bounds2.xMax ? bounds1.xMax : bounds2.xMax;
                yMin = bounds1.yMin < bounds2.yMin ? bounds1.yMin : bounds2.yMin;
                yMax = bounds1.yMax > bounds2.yMax ? bounds1.yMax : bounds2.yMax;
                zMin = bounds1.zMin < bounds2.zMin ? bounds1.zMin : bounds2.zMin;
                zMax = bounds1.zMax > bounds2.zMax ? bounds1.zMax : bounds2.zMax;
            }


            static void Conclude(Vector3 positionOffset, Quaternion rotationOffset)
            {
                cursorBounds = new Bounds(xMin, xMax, yMin, yMax, zMin, zMax);
                cursorMesh = MeshUtility.SlicedCube.GetMesh(cursorBounds);
                cursorMaterial.SetPass(0);
                // Position and rotation are applied at draw time with no scale, so the mesh itself
                // stays in grid-local units.
                Graphics.DrawMeshNow(cursorMesh, positionOffset, rotationOffset);
            }

        }
    }
}
