/*
 * Shared state and helpers for placed prefab tiles: a quarter-turn rotation flag, a flip mask and
 * the spawned scene object. Subclasses override Spawn and the transform methods.
 * GetPlacementPosition turns a grid index and anchor into a world point, and GetSceneRenderers
 * gathers the renderers that Show and Hide switch.
 */
using UnityEngine;

namespace RepTile {
	[System.Serializable]
	abstract class PrefabTileObject : TileObject {
		
		#region Transform Properties
		[SerializeField]
		public byte rotationFlag = 0;
		[SerializeField]
		public byte flipMask = 0;
		[SerializeField]
		protected GameObject SceneObject;
		#endregion

		#region Manipulating Prefabs
		public override GameObject GetGameObject() {
			return SceneObject;
		}
		public virtual void Spawn(DefinitionObject definition, Map map, int3 index) { }
		
		/// <summary>
		/// Immediate destruction for editor use; the field is cleared so later calls see no object.
		/// </summary>
		public virtual void UnSpawn() {
			if( SceneObject != null ) {
				GameObject.DestroyImmediate( SceneObject );
				SceneObject = null;
			}
		}

		/// <summary>
		/// Destroy is deferred to the end of the frame, but the field is cleared at once.
		/// </summary>
		public virtual void UnSpawnRunTime() {
			if( SceneObject != null ) {
				GameObject.Destroy( SceneObject );
				SceneObject = null;
			}
		}

		public virtual void SetSceneObjectPosition( DefinitionObject definition, Map map, int3 index ) { }
		public virtual void UpdateSceneObjectTransform( DefinitionObject definition, Map map, int3 index ) { }
		#endregion

		#region Utilities
		/// <summary>
		/// The unit-cell anchor offset is rotated with the map, then scaled by grid size, using x
		/// for both horizontal axes and y for height: with an unrotated map, gridSize (2,3) turns
		/// offset (1,-0.5,0) into (2,-1.5,0).
		/// </summary>
		public static Vector3 GetPlacementPosition( Map map, int3 index, byte rotationFlag, byte flipMask, PrefabAnchor anchor ) {
			Vector3 position = Utility.IndexToVector( index, map );
			Vector3 offset = PrefabAnchor.GetRotatedPivotOffset( anchor, rotationFlag, flipMask );
			offset = map.transform.rotation * offset;
			offset = Vector3.Scale( offset, new Vector3( map.GridSize.x, map.GridSize.y, map.GridSize.x ) );
			position += offset;
			return position;
		}

		/// <summary>
		/// Same calculation without a map, so no map rotation is applied.
		/// </summary>
		public static Vector3 GetPlacementPosition( Vector2 gridSize, int3 index, byte rotationFlag, byte flipMask, PrefabAnchor anchor ) {
			Vector3 position = Utility.IndexToVector( index, gridSize );
			Vector3 offset = PrefabAnchor.GetRotatedPivotOffset( anchor, rotationFlag, flipMask );
			offset = Vector3.Scale( offset, new Vector3( gridSize.x, gridSize.y, gridSize.x ) );
			position += offset;
			return position;
		}

		/// <summary>
		/// Empty array when nothing is spawned; otherwise the root's renderers followed by those
		/// found in children, inactive ones included.
		/// </summary>
		public MeshRenderer[] GetSceneRenderers() {
			MeshRenderer[] sceneRenderers = new MeshRenderer[0];
			if( SceneObject != null ) {
				MeshRenderer[] renderers = SceneObject.GetComponents<MeshRenderer>();
				int curLen;
				if( renderers != null ) {
					curLen = sceneRenderers.Length;
					System.Array.Resize<MeshRenderer>( ref sceneRenderers, curLen + renderers.Length );
					renderers.CopyTo( sceneRenderers, curLen );
				}
				MeshRenderer[] childRenderers = SceneObject.GetComponentsInChildren<MeshRenderer>( true );
				if( childRenderers != null ) {
					curLen = sceneRenderers.Length;
					System.Array.Resize<MeshRenderer>( ref sceneRenderers, curLen + childRenderers.Length );
					childRenderers.CopyTo( sceneRenderers, curLen );
				}
			}
			return sceneRenderers;
		}
		#endregion
	}
}
