/*
 * Draws one flat grid quad through a hit cell, lying in the plane whose normal is planeDirection,
 * using immediate-mode drawing. Each Render overload writes the shared static fields: extent,
 * direction, hit index, parent matrix and cell size. GetAssistGridMesh then turns them into four
 * transformed corners and a mesh, and DoAssistGridRender draws it. Because all state is static,
 * GetAssistGridMesh only sees what the latest Render call left behind.
 */
using static RepTile.Utility;
using UnityEngine;

namespace RepTile
{
    static partial class Gizmos
    {
        public static class AssistGrid
        {
            static int3 assistGridDirection;
            static int3 positionIndex;
            /// <summary>
            /// Quad extent in cell-index units, before the hit-index offset and the cell-size
            /// scaling are applied.
            /// </summary>
            static float xMin, xMax, yMin, yMax, zMin, zMax;
            static Vector3 gridSize;
            static Vector2 uvSize;

            static Mesh assistGridMesh;

            static Vector3[] assistPlaneVerts;
            static Vector3 assistPlaneNormal;
            static Vector3 assistPlaneOffset;

            static Matrix4x4 parentMatrix;

            public static void Render(int3 hitIndex, int3 planeDirection, IndexBounds bounds, Map map)
            {
                // Each axis is widened by one cell on both sides. The max edge of cell xMax is
                // xMax + 1, so + 2 adds one more cell. Example: xMin 0 and xMax 3 give a span of
                // -1 to 5.
                xMin = bounds.xMin - 1;
                xMax = bounds.xMax + 2;
                yMin = bounds.yMin - 1;
                yMax = bounds.yMax + 2;
                zMin = bounds.zMin - 1;
                zMax = bounds.zMax + 2;

                assistGridDirection = planeDirection;

                positionIndex = hitIndex;

                parentMatrix = Matrix4x4.TRS(map.transform.position, map.transform.rotation, Vector3.one);

                // Z reuses the X cell size, so cells are square horizontally and only Y may
                // differ.
                gridSize = new Vector3(map.GridSize.x, map.GridSize.y, map.GridSize.x);

                GetAssistGridMesh();
                DoAssistGridRender();
            }

            /// <summary>
            /// Without bounds the span is -1 to 2. That is the hit cell's 0 to 1 plus one cell of
            /// margin on each side, giving a quad three cells wide around the hit index.
            /// </summary>
            public static void Render(int3 hitIndex, int3 planeDirection, Map map)
            {
                xMin = -1;
                xMax = 2;
                yMin = -1;
                yMax = 2;
                zMin = -1;
                zMax = 2;

                assistGridDirection = planeDirection;

                positionIndex = hitIndex;

                parentMatrix = Matrix4x4.TRS(map.transform.position, map.transform.rotation, Vector3.one);

                gridSize = new Vector3(map.GridSize.x, map.GridSize.y, map.GridSize.x);

                GetAssistGridMesh();
                DoAssistGridRender();
            }

            public static void Render(int3 hitIndex, int3 planeDirection, Vector2 localGridSize)
            {
                xMin = -1;
                xMax = 2;
                yMin = -1;
                yMax = 2;
                zMin = -1;
                zMax = 2;

                assistGridDirection = planeDirection;

                positionIndex = hitIndex;

                // There is no map here, so the identity matrix leaves the quad in world space.
                parentMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

                gridSize = new Vector3(localGridSize.x, localGridSize.y, localGridSize.x);

                GetAssistGridMesh();
                DoAssistGridRender();
            }

            /// <summary>
            /// Reads every field set by a Render overload, so calling it on its own uses whatever
            /// state the last Render left. It allocates a new vertex array and mesh on each call.
            /// </summary>
            public static void GetAssistGridMesh()
            {
                assistPlaneNormal = new Vector3(assistGridDirection.x, assistGridDirection.y, assistGridDirection.z);
                assistPlaneOffset = new Vector3(positionIndex.x, positionIndex.y, positionIndex.z);

                assistPlaneVerts = new Vector3[4];

                // Forward, down and left shift the plane one cell against its normal, while back,
                // up and right leave it at the hit index. Example: a hit at z 5 facing forward
                // puts the plane at z 4 in index units.
                if (assistGridDirection == int3.forward)
                {
                    assistPlaneOffset -= assistPlaneNormal;
                    assistPlaneVerts[0] = new Vector3(xMin, yMax, 0);
                    assistPlaneVerts[1] = new Vector3(xMax, yMax, 0);
                    assistPlaneVerts[2] = new Vector3(xMin, yMin, 0);
                    assistPlaneVerts[3] = new Vector3(xMax, yMin, 0);

                    uvSize = new Vector2(gridSize.x, gridSize.y);
                }
                else if (assistGridDirection == int3.back)
                {
                    // These corners are the forward case mirrored along X, to match the opposite
                    // normal.
                    assistPlaneVerts[0] = new Vector3(xMax, yMax, 0);
                    assistPlaneVerts[1] = new Vector3(xMin, yMax, 0);
                    assistPlaneVerts[2] = new Vector3(xMax, yMin, 0);
                    assistPlaneVerts[3] = new Vector3(xMin, yMin, 0);

                    uvSize = new Vector2(gridSize.x, gridSize.y);
                }
                else if (assistGridDirection == int3.down)
                {
                    assistPlaneOffset -= assistPlaneNormal;
                    assistPlaneVerts[0] = new Vector3(xMax, 0, zMax);
                    assistPlaneVerts[1] = new Vector3(xMin, 0, zMax);
                    assistPlaneVerts[2] = new Vector3(xMax, 0, zMin);
                    assistPlaneVerts[3] = new Vector3(xMin, 0, zMin);

                    // Both spanning axes are horizontal, so the UV cell size uses the X size
                    // twice.
                    uvSize = new Vector2(gridSize.x, gridSize.x);
                }
                else if (assistGridDirection == int3.up)
                {
                    assistPlaneVerts[0] = new Vector3(xMin, 0, zMax);
                    assistPlaneVerts[1] = new Vector3(xMax, 0, zMax);
                    assistPlaneVerts[2] = new Vector3(xMin, 0, zMin);
                    assistPlaneVerts[3] = new Vector3(xMax, 0, zMin);

                    uvSize = new Vector2(gridSize.x, gridSize.x);
                }
                else if (assistGridDirection == int3.left)
                {
                    assistPlaneOffset -= assistPlaneNormal;
                    assistPlaneVerts[0] = new Vector3(0, yMax, zMax);
                    assistPlaneVerts[1] = new Vector3(0, yMax, zMin);
                    assistPlaneVerts[2] = new Vector3(0, yMin, zMax);
                    assistPlaneVerts[3] = new Vector3(0, yMin, zMin);

                    // The spanning axes are Z and Y, and Z uses the X cell size, as gridSize does.
                    uvSize = new Vector2(gridSize.x, gridSize.y);
                }
                else if (assistGridDirection == int3.right)
                {
                    assistPlaneVerts[0] = new Vector3(0, yMax, zMin);
                    assistPlaneVerts[1] = new Vector3(0, yMax, zMax);
                    assistPlaneVerts[2] = new Vector3(0, yMin, zMin);
                    assistPlaneVerts[3] = new Vector3(0, yMin, zMax);

                    uvSize = new Vector2(gridSize.x, gridSize.y);
                }

                // If planeDirection is none of the six unit axes, no branch runs. All four corners
                // then stay at the origin, and uvSize keeps the previous call's value.
                for (int i = 0; i < 4; i++)
                {
                    // The offset is added in index units before scaling, and then the parent
                    // matrix applies. Example: facing forward with hit (3,2,5), corner (-1,2,0)
                    // plus offset (3,2,4) gives (2,4,4). Scaled by (2,1,2), that becomes (4,4,8).
                    assistPlaneVerts[i] = parentMatrix.MultiplyPoint(Vector3.Scale(assistPlaneVerts[i] + assistPlaneOffset, gridSize));
                }

                // MultiplyVector skips translation, so the normal is only rotated, since the scale
                // is one.
                var transformedAssistPlaneNormal = parentMatrix.MultiplyVector(assistPlaneNormal);
                assistGridMesh = MeshUtility.AssistPlane.GetMesh(assistPlaneVerts, transformedAssistPlaneNormal, uvSize);
            }

            /// <summary>
            /// The corners already carry the parent transform, so the mesh is drawn with identity
            /// placement. SetPass must come first so that DrawMeshNow uses this material.
            /// </summary>
            static void DoAssistGridRender()
            {
                Materials.AssistGridMaterial.SetPass(0);
                Graphics.DrawMeshNow(assistGridMesh, Vector3.zero, Quaternion.identity);
            }
        }
    }
}
