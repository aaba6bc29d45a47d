/*
 * Placed instance of a single-prefab tile at one grid index. Spawn instantiates the definition's
 * prefab under the map, and UpdateSceneObjectTransform then applies scale from map tiling and
 * flip, yaw from the quarter-turn flag, and a position from the anchor. Show and Hide toggle its
 * mesh renderers, and the two clean-up calls destroy the instance in editor or play mode.
 */
using UnityEngine;

namespace RepTile {
	[System.Serializable]
	class MonoTileObject : PrefabTileObject {

		#region Override Methods
		public override Mesh GetMesh(DefinitionObject definition, Map map, int3 index) {
			Mesh mesh = Utility.PrefabUtility.GetPrefabTileObjectMesh( definition as PrefabTile, this, map, index );
			return mesh;
		}
		/// <summary>
		/// Copies rotation, flip and key byte only; the copy has no scene object until it is
		/// spawned.
		/// </summary>
		public override T GetCopy<T>() {
			MonoTileObject copy = new MonoTileObject( rotationFlag, flipMask );
			copy.keyByte = keyByte;
			return copy as T;
		}
		#endregion
		
		public MonoTileObject( byte rotationFlag, byte flipMask ) {
			this.rotationFlag = rotationFlag;
			this.flipMask = flipMask;
		}
		
		#region Manipulating Prefabs
		/// <summary>
		/// Any earlier instance is destroyed first, so a call with no definition or no prefab
		/// leaves the cell without an instance.
		/// </summary>
		public override void Spawn(DefinitionObject definition, Map map, int3 index) {
			if( SceneObject != null )
				GameObject.DestroyImmediate( SceneObject );
			
			if( definition == null || object.ReferenceEquals( ( definition as PrefabTile ).Prefab, null ) )
				return;
			SceneObject = GameObject.Instantiate( ( definition as PrefabTile ).Prefab ) as GameObject;
			SceneObject.transform.parent = map.transform;
			UpdateSceneObjectTransform( definition, map, index );
		}
		
		
		public override void SetScale(DefinitionObject definition, Map map, int3 index) {
			if( SceneObject == null )
				return;
			// Flip bits make axes negative: TileScaling (1,1,1) with flipMask 5 gives scale
			// (-1,1,-1).
			SceneObject.transform.localScale = Vector3.Scale( map.TileScaling, PrefabAnchor.GetScaleOffset( (FlipMask)flipMask ) );
			SetSceneObjectPosition( definition, map, index );
		}
		
		public override void SetRotation(DefinitionObject definition, Map map, byte rotationFlag) {
			this.rotationFlag = rotationFlag;
			// Each flag step is 90 degrees about world up, applied after the map's own rotation;
			// flag 3 gives 270 degrees. The flag is stored even when nothing is spawned.
			Quaternion rot = Quaternion.AngleAxis( rotationFlag * 90, Vector3.up );
			if( SceneObject != null )
				SceneObject.transform.rotation = map.transform.rotation * rot;
		}
		
		public override void SetSceneObjectPosition(DefinitionObject definition, Map map, int3 index) {
			if( SceneObject == null )
				return;
			SceneObject.transform.position = GetPlacementPosition( map, index, rotationFlag, flipMask, ( definition as PrefabTile ).anchor );
		}
		
		/// <summary>
		/// Position is set again last so it reflects the rotation flag stored by SetRotation.
		/// </summary>
		public override void UpdateSceneObjectTransform(DefinitionObject definition, Map map, int3 index) {
			SetScale( definition, map, index );
			SetRotation( definition, map, rotationFlag );
			SetSceneObjectPosition( definition, map, index );
		}
		#endregion

		#region Visibility
		public override void Show() {
			if( SceneObject == null )
				return;
			MeshRenderer[] renderers = GetSceneRenderers();
			for( int i = 0; i < renderers.Length; i++ ) {
				renderers[i].enabled = true;
			}
		}
		
		public override void Hide() {
			if( SceneObject == null )
				return;
			MeshRenderer[] renderers = GetSceneRenderers();
			for( int i = 0; i < renderers.Length; i++ ) {
				renderers[i].enabled = false;
			}
		}
		#endregion

		/// <summary>
		/// DestroyImmediate path for editor use; CleanUpRunTime uses the deferred play-mode Destroy
		/// instead.
		/// </summary>
		public override void CleanUp() {
			base.UnSpawn();
		}

		public override void CleanUpRunTime() {
			base.UnSpawnRunTime();
		}
	}
}
