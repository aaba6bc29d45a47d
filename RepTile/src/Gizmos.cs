/*
 * Draws mesh-shaped cursors and the ground grid with immediate-mode calls. The cursor methods
 * place meshes with one matrix built from position, the map's rotation, a Y-axis turn and scale.
 * They draw each mesh in pass 0 and then in pass 1 of the cursor material. Grid builds a square
 * plane at the grid height, centred under the camera and sized by the camera's height above it,
 * and draws it once with each of two grid materials.
 */
using static RepTile.Utility;
using UnityEngine;

namespace RepTile
{
    static partial class Gizmos
    {
        static Matrix4x4 meshTransformMatrix;

        public static void RenderMeshCursor(Mesh mesh, Vector3 position, Vector3 scale, float Yrotation, Map map)
        {
            // The Y turn comes after the map rotation in the product, so it turns about the map's
            // own up axis. Position is used as given and is not moved by the map transform.
            meshTransformMatrix = Matrix4x4.TRS(position, map.transform.rotation * Quaternion.AngleAxis(Yrotation, Vector3.up), scale);

            Materials.MeshCursorMaterial.SetPass(0);
            Graphics.DrawMeshNow(mesh, meshTransformMatrix);
            Materials.MeshCursorMaterial.SetPass(1);
            Graphics.DrawMeshNow(mesh, meshTransformMatrix);
        }

        /// <summary>
        /// Every mesh goes through pass 0 before any goes through pass 1, so the second pass is
        /// drawn over the complete first one.
        /// </summary>
        public static void RenderMeshArrayCursor(Mesh[] meshArray, Vector3 position, Vector3 scale, float Yrotation, Map map)
        {
            meshTransformMatrix = Matrix4x4.TRS(position, map.transform.rotation * Quaternion.AngleAxis(Yrotation, Vector3.up), scale);

            Materials.MeshCursorMaterial.SetPass(0);
            for (int i = 0; i < meshArray.Length; i++)
            {
                Graphics.DrawMeshNow(meshArray[i], meshTransformMatrix);
            }

            Materials.MeshCursorMaterial.SetPass(1);
            for (int i = 0; i < meshArray.Length; i++)
            {
                Graphics.DrawMeshNow(meshArray[i], meshTransformMatrix);
            }
        }
    }

    static partial class Gizmos
    {
        public static class Grid
        {
            static Vector3 intersectPt = Vector3.zero;

            static Mesh gridMesh;
            static float gridPosition;
            static float distanceModifier;
            static Vector3 localCamPosition;

            public static void Render(Map map, Vector3 camPosition)
            {
                if (map == null || map.transform == null) return;

                // Grid plane height in map-local units is the height index times the cell height.
                // Example: GridHeight 3 with cell height 0.5 gives 1.5.
                gridPosition = map.GridHeight * map.GridSize.y;

                localCamPosition = map.transform.InverseTransformPoint(camPosition);

                intersectPt = new Vector3(localCamPosition.x, gridPosition, localCamPosition.z);
                // The vertical camera distance is clamped to 10 to 1000, and the plane side is ten
                // times this. Example: a camera 50 above gives a 500-unit plane, and a camera 2
                // above still gives 100.
                distanceModifier = Mathf.Clamp(Mathf.Abs(localCamPosition.y - intersectPt.y), 10f, 1000f);

                gridMesh = MeshUtility.Plane.GetMesh(new Vector2(10f * distanceModifier, 10f * distanceModifier), intersectPt, new Vector2(map.GridSize.x, map.GridSize.x), map);
                
                Materials.GridMaterial.SetPass(0);
                Graphics.DrawMeshNow(gridMesh, Vector3.zero, Quaternion.identity);
                Materials.GridMaterial_thru.SetPass(0);
                Graphics.DrawMeshNow(gridMesh, Vector3.zero, Quaternion.identity);
            }

            public static void Render(Vector2 gridSize, int gridHeight, Vector3 camPosition)
            {
                gridPosition = gridHeight * gridSize.y;

                intersectPt = new Vector3(camPosition.x, gridPosition, camPosition.z);
                // The modifier is fixed, so this plane is always 100 units wide and centred under
                // the camera in world coordinates.
                distanceModifier = 10f;

                gridMesh = MeshUtility.Plane.GetMesh(new Vector2(10f * distanceModifier, 10f * distanceModifier), intersectPt, gridSize);

                Materials.GridMaterial.SetPass(0);
                Graphics.DrawMeshNow(gridMesh, Vector3.zero, Quaternion.identity);
                Materials.GridMaterial_thru.SetPass(0);
                Graphics.DrawMeshNow(gridMesh, Vector3.zero, Quaternion.identity);
            }
        }

    }
}
