/*
 * A tile object that covers several grid cells, placed by a pivot cell, a quarter-turn rotation
 * flag and a flip mask. Local cell offsets from the definition are flipped, rotated and then
 * shifted by the pivot to find the map cells the tile covers. One prefab instance represents the
 * whole shape; Spawn creates it, and the Set methods keep its scale, rotation and position in step
 * with the map. Show and Hide switch its renderers without removing it from the scene.
 */
using static RepTile.Utility;
using System;
using UnityEngine;

namespace RepTile
{
    [Serializable]
    internal class MultiTileObject : PrefabTileObject
    {
        /// <summary>
        /// The map cell that anchors the shape; the occupied cells and the scene position come from
        /// it, not from the index passed in.
        /// </summary>
        [SerializeField] private int3 pivotIndex;
        public override Mesh GetMesh(DefinitionObject definition, Map map, int3 index)
        {
            var mesh = PrefabUtility.GetPrefabTileObjectMesh(definition as PrefabTile, this, map, index);
            return(mesh);
        }

        /// <summary>
        /// Copies the pivot, rotation, flip mask and key byte into a new instance.
        /// </summary>
        public override T GetCopy<T>()
        {
            MultiTileObject copy = new MultiTileObject(pivotIndex, rotationFlag, flipMask);
            copy.keyByte = this.keyByte;
            return copy as T;
        }

        public override int3[] GetOccupiedIndices(DefinitionObject definition, int3 tileIndex)
        {
            // tileIndex is not used; the cells are derived from the stored pivot.
            return GetWorldIndices((MultiTile)definition, pivotIndex, rotationFlag, flipMask);
        }
        /// <summary>
        /// Example: local offset (1,0,0) with rotation 1 and pivot (5,0,5) rotates to (0,0,-1) and
        /// lands at (5,0,4).
        /// </summary>
        public static int3[] GetWorldIndices(MultiTile multiTile, int3 index, byte rotation, byte flipMask)
        {
            int3[] localIndices = multiTile.SubObjectKeys;
            int3[] indices = new int3[localIndices.Length];
            for(int i = 0; i < localIndices.Length; i++)
            {
                indices[i] = InternalToWorldIndex(localIndices[i], index, rotation, flipMask);
            }
            return indices;
        }

        public int3 PivotIndex { get => pivotIndex; set => pivotIndex = value; }

        /// <summary>
        /// Every cell the tile covers resolves to the same pivot, which lets RebuildLayer re-add
        /// the tile once.
        /// </summary>
        public override int3 GetPivotIndex(int3 indexInMap)
        {
            return pivotIndex;
        }

        public MultiTileObject(int3 index, byte rotationFlag, byte flipMask)
        {
            this.pivotIndex = index;
            this.rotationFlag = rotationFlag;
            this.flipMask = flipMask;
        }

        public override void Spawn(DefinitionObject definition, Map map, int3 index)
        {
            
            // Destroys any earlier instance first, so a respawn leaves only one object.
            if (SceneObject != null)
                GameObject.DestroyImmediate(SceneObject);

            // ReferenceEquals tests for a true null reference, bypassing Unity's overloaded
            // equality. If the definition or prefab is missing, the tile is left with no scene
            // object.
            if (definition == null || System.Object.ReferenceEquals(((PrefabTile)definition).Prefab, null))
                return;

            SceneObject = GameObject.Instantiate(((PrefabTile)definition).Prefab);
            SceneObject.transform.parent = map.transform;
            // Positioned from the pivot; the index argument is not used.
            UpdateSceneObjectTransform(definition, map, pivotIndex);
        }

        public override void CleanUp()
        {
            UnSpawn();
        }

        public override void CleanUpRunTime()
        {
            UnSpawnRunTime();
        }

        public override void UpdateSceneObjectTransform(DefinitionObject definition, Map map, int3 index)
        {
            // The order is scale, then rotation, then position; SetScale also repositions.
            SetScale(definition, map, index);
            SetRotation(definition, map, rotationFlag);
            SetSceneObjectPosition(definition, map, index);
        }

        public override void SetScale(DefinitionObject definition, Map map, int3 index)
        {
            if (SceneObject == null)
                return;

            // Multiplies the map's tile scaling component-wise by the flip offset.
            // UpdateTileScaling calls only SetScale, so a grid change reaches the position only
            // through the next line.
            SceneObject.transform.localScale = Vector3.Scale(map.TileScaling, PrefabAnchor.GetScaleOffset((FlipMask)this.flipMask));
            SetSceneObjectPosition(definition, map, PivotIndex);
        }

        public override void SetRotation(DefinitionObject definition, Map map, byte rotationFlag)
        {
            if (SceneObject == null)
                return;

            // Applies the map's rotation, then rotationFlag quarter turns about Y; for example,
            // flag 3 adds 270 degrees.
            SceneObject.transform.rotation = map.transform.rotation * Quaternion.Euler(0f, rotationFlag * 90f, 0f);
        }

        public override void SetSceneObjectPosition(DefinitionObject definition, Map map, int3 index)
        {
            if (SceneObject == null)
                return;

            SceneObject.transform.position = GetPlacementPosition(map, index, rotationFlag, flipMask, ((PrefabTile)definition).anchor);
        }

        /// <summary>
        /// These two conversions apply rotation only, with no pivot and no flip.
        /// </summary>
        public int3 ObjectToInternalIndex(int3 objectSpaceIndex)
        {
            int3 transformed = RotateIndex(objectSpaceIndex, InvertRotationFlag(rotationFlag));
            return transformed;
        }

        public int3 InternalToObjectIndex(int3 internalIndex)
        {
            int3 transformed = RotateIndex(internalIndex, rotationFlag);
            return transformed;
        }

        /// <summary>
        /// Subtracts the pivot, then applies the inverse rotation.
        /// </summary>
        public int3 WorldToInternalIndex(int3 worldIndex)
        {
            int3 transformed = RotateIndex((worldIndex - pivotIndex), InvertRotationFlag(rotationFlag));
            return transformed;
        }

        public int3 InternalToWorldIndex(int3 internalIndex)
        {
            // The flip is applied before rotating, so the mask mirrors the tile's own axes rather
            // than the map's.
            int3 flipped = FlipIndex(internalIndex, flipMask);
            int3 transformed = RotateIndex(flipped, rotationFlag) + pivotIndex;
            return transformed;
        }
        public static int3 InternalToWorldIndex(int3 internalIndex, int3 pivotIndex, byte rotationFlag, byte flipMask)
        {
            int3 flipped = FlipIndex(internalIndex, flipMask);
            int3 transformed = RotateIndex(flipped, rotationFlag)+pivotIndex;
            return transformed;
        }
        /// <summary>
        /// Turns 1 and 3 undo each other, while 0 and 2 are their own inverses.
        /// </summary>
        private static byte InvertRotationFlag(byte originalFlag)
        {
            byte inverted = 0;

            if (originalFlag!=0)
                inverted = (byte)(4 - originalFlag);

            return inverted;
        }
        /// <summary>
        /// Quarter turns about Y that leave y unchanged; flags outside 0–3 return the index as
        /// given. Example: flag 1 maps (1,0,2) to (2,0,-1), and applying it twice gives flag 2's
        /// result, (-1,0,-2).
        /// </summary>
        private static int3 RotateIndex(int3 index, byte rotationFlag)
        {
            int3 rotated = index;

            switch (rotationFlag)
            {
                case 0:
                    rotated = index;
                    break;
                case 1:
                    rotated = new int3(index.z, index.y, -index.x);
                    break;
                case 2:
                    rotated = new int3(-index.x, index.y, -index.z);
                    break;
                case 3:
                    rotated = new int3(-index.z, index.y, index.x);
                    break;
            }

            return rotated;
        }
        private static int3 FlipIndex(int3 index, byte flipMask)
        {
            // Bit 0 mirrors x and bit 2 mirrors z; other bits leave the index unchanged.
            if ((flipMask & 0b00000001) != 0)
                index.x = -index.x;
            if ((flipMask & 0b00000100) != 0)
                index.z = -index.z;


            return index;
        }

        public override void Show()
        {
            if (SceneObject == null)
                return;

            Renderer rootRenderer = SceneObject.GetComponent<Renderer>();
            if (rootRenderer != null)
            {
                rootRenderer.enabled = true;
            }

            // Includes inactive children, so hidden parts are switched on too; only renderers
            // change, not the active state.
            Renderer[] childRenderers = SceneObject.GetComponentsInChildren<Renderer>(true);
            if (childRenderers != null)
            {
                for (int i = 0; i < childRenderers.Length; i++)
                {
                    childRenderers[i].enabled = true;
                }
            }
        }

        public override void Hide()
        {
            if (SceneObject == null)
                return;

            Renderer rootRenderer = SceneObject.GetComponent<Renderer>();
            if (rootRenderer != null)
            {
                rootRenderer.enabled = false;
            }

            // Disables renderers only, so the object stays in the scene with its transform intact.
            Renderer[] childRenderers = SceneObject.GetComponentsInChildren<Renderer>(true);
            if (childRenderers != null)
            {
                for (int i = 0; i < childRenderers.Length; i++)
                {
                    childRenderers[i].enabled = false;
                }
            }
        }
    }
}
