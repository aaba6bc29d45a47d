/*
 * Base for a tile placed in a cell: a key byte plus virtual hooks that default to doing nothing or
 * returning null, so subclasses override only what they use.
 */
using UnityEngine;

namespace RepTile {
	[System.Serializable]
	class TileObject
	{
		[SerializeField]
		protected byte keyByte;
		#region Properties
		/// <summary>
		/// ValidateGroup removes a tile when this byte is among the ID map's invalid bytes for its
		/// type.
		/// </summary>
		public byte KeyByte {
			get { return keyByte; }
			set { keyByte = value; }
		}
		#endregion

		public virtual Mesh GetMesh( DefinitionObject definition, Map map, int3 tileOffset ) { return null; }

		public virtual T GetCopy<T>() where T : TileObject { return default(T); }
		
		public virtual GameObject GetGameObject() { return null; }
		
		public virtual void SetRotation( DefinitionObject definition, Map map, byte rotationFlag ) { }
		
		public virtual void SetScale( DefinitionObject definition, Map map, int3 index ) { }
		
		public virtual void Show() { }
		
		public virtual void Hide() { }
		
		public virtual void CleanUp() { }

		public virtual void CleanUpRunTime() { }
		
        /// <summary>
        /// By default a tile fills only its own index and is its own pivot.
        /// </summary>
        public virtual int3[] GetOccupiedIndices(DefinitionObject definition, int3 tileIndex) { int3[] occupiedIndices = { tileIndex }; return occupiedIndices; }
        public virtual int3 GetPivotIndex(int3 indexInMap) { return indexInMap; }
	}
}
