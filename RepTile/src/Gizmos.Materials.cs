/*
 * Lazily loads gizmo materials from Resources by fixed path and caches each one in a static field.
 * Every property checks its field and loads on first use. It loads again whenever the field
 * compares equal to null, which in Unity also covers a destroyed object or an earlier failed load.
 * Only the grid material is also loaded eagerly in its field initializer. A missing resource, or
 * one that is not a Material, makes the property return null, and each later access then retries
 * the load.
 */
using UnityEngine;

namespace RepTile
{
    static partial class Gizmos
    {
        public static class Materials
        {
            /// <summary>
            /// These cache fields start null and are filled by their property on first access.
            /// </summary>
            static Material gridMaterial_thru;
            static Material assistGridMaterial;
            static Material slicedCursorMaterial;
            static Material meshCursorMaterial;
            static Material meshPreviewMaterial;
            static Material subObjectMaterial;

            static Material placeCursorIconMaterial;
            static Material eraseCursorIconMaterial;

            static Material placeCursorMaterial;
            static Material eraseCursorMaterial;

            /// <summary>
            /// Loaded at type initialization, unlike the others. The getter's null check still
            /// reloads it if that load failed or the material was destroyed.
            /// </summary>
            static Material gridMaterial = Resources.Load("Materials/rt_GridMaterial") as Material;
            public static Material GridMaterial
            {
                get
                {
                    if (gridMaterial == null) gridMaterial = Resources.Load("Materials/rt_GridMaterial") as Material;
                    return gridMaterial;
                }
            }
            public static Material GridMaterial_thru
            {
                get
                {
                    if (gridMaterial_thru == null) gridMaterial_thru = Resources.Load("Materials/rt_GridMaterial_thru") as Material;
                    return gridMaterial_thru;
                }
            }
            /// <summary>
            /// AssistGrid's draw step calls SetPass on this result without a null check.
            /// </summary>
            public static Material AssistGridMaterial
            {
                get
                {
                    if (assistGridMaterial == null) assistGridMaterial = Resources.Load("Materials/rt_AssistGridMaterial") as Material;
                    return assistGridMaterial;
                }
            }
            public static Material SlicedCursorMaterial
            {
                get
                {
                    // SlicedCursorMaterial and SubObjectMaterial load the same resource path but
                    // keep separate cache fields, so each one loads on its own first access.
                    if (slicedCursorMaterial == null) slicedCursorMaterial = Resources.Load("Materials/rt_CursorMaterial") as Material;
                    return slicedCursorMaterial;
                }
            }
            public static Material MeshCursorMaterial
            {
                get
                {
                    if (meshCursorMaterial == null) meshCursorMaterial = Resources.Load("Materials/rt_MeshCursorMaterial") as Material;
                    return meshCursorMaterial;
                }
            }
            public static Material MeshPreviewMaterial
            {
                get
                {
                    if (meshPreviewMaterial == null) meshPreviewMaterial = Resources.Load("Materials/rt_BasicMaterial") as Material;
                    return meshPreviewMaterial;
                }
            }
            public static Material SubObjectMaterial
            {
                get
                {
                    if (subObjectMaterial == null) subObjectMaterial = Resources.Load("Materials/rt_CursorMaterial") as Material;
                    return subObjectMaterial;
                }
            }

            public static Material PlaceCursorIconMaterial
            {
                get
                {
                    if (placeCursorIconMaterial == null) placeCursorIconMaterial = Resources.Load("Materials/rt_PlaceCursorIconMaterial") as Material;
                    return placeCursorIconMaterial;
                }
            }
            public static Material EraseCursorIconMaterial
            {
                get
                {
                    if (eraseCursorIconMaterial == null) eraseCursorIconMaterial = Resources.Load("Materials/rt_EraseCursorIconMaterial") as Material;
                    return eraseCursorIconMaterial;
                }
            }
            public static Material PlaceCursorMaterial
            {
                get
                {
                    if (placeCursorMaterial == null) placeCursorMaterial = Resources.Load("Materials/rt_PlaceCursorMaterial") as Material;
                    return placeCursorMaterial;
                }
            }
            public static Material EraseCursorMaterial
            {
                get
                {
                    if (eraseCursorMaterial == null) eraseCursorMaterial = Resources.Load("Materials/rt_EraseCursorMaterial") as Material;
                    return eraseCursorMaterial;
                }
            }
        }
    }
}
