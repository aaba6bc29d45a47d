/*
 * Base for named, identified definitions: a persisted name, a GUID kept in string form for
 * serialization, and a creation index that sets their sort order.
 */
using UnityEngine;
using System;

namespace RepTile {
	[System.Serializable]
	abstract class DefinitionObject : IComparable
	{
		[SerializeField]
		private string objectName;
		[SerializeField]
		public string stringID;
		System.Guid id;

		#region Properties
		public string Name {
			get { return objectName; }
			set { objectName = value; }
		}

		public System.Guid ID {
			// Parses stringID into the cached Guid on first read while the cache is still
			// Guid.Empty; the setter writes both, so they stay in step.
			get {
				if( id == Guid.Empty ) {
					if( stringID != null && stringID.Length > 0 ) {
						id = new System.Guid( stringID );
					}
				}
				return id; 
			}
			set {
				id = value;
				stringID = id.ToString();
			}
		}
		public int CreationIndex {
			get { return creationIndex; }
			set { creationIndex = value; }
		}
		#endregion

		#region IComparable Implementation
		[SerializeField]
		int creationIndex = 0;

		/// <summary>
		/// Orders by CreationIndex ascending; a null argument sorts before this object.
		/// </summary>
		public int CompareTo( object obj )
		{
			if( obj == null )
				return 1;
	
			DefinitionObject dObj = obj as DefinitionObject;
			if( dObj.CreationIndex > creationIndex )
				returnComparer = -1;
			else if( dObj.CreationIndex < creationIndex )
				returnComparer = 1;
			else if( dObj.CreationIndex == creationIndex )
				returnComparer = 0;
			
			return returnComparer;
		}
		static int returnComparer = 1;
		#endregion
	}
}
