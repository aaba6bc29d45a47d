/*
 * Stores a tile set's TileGroup definitions as a Unity asset. Before saving it flattens the
 * Guid-keyed dictionary into parallel string and TileGroup lists, and after loading it rebuilds
 * the dictionary from them by position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RepTile 
{
		[Serializable]
		internal class TileGroupsAsset : RepTileAsset, ISerializationCallbackReceiver
		{
			[SerializeField][HideInInspector]
			List<TileGroup> values;
			public void OnBeforeSerialize()
			{
				keys = new List<string>();
				values = new List<TileGroup>();
				
				foreach(Guid id in definitions.Keys)
				{
					keys.Add( id.ToString());
    				values.Add(definitions[id] as TileGroup);
				}
			}
			
			public void OnAfterDeserialize()
			{
				definitions = new Dictionary<Guid, DefinitionObject>();
				
				for( int i = 0; i < keys.Count; i++)
				{
					definitions.Add(new Guid(keys[i]), values[i]);
				}
			}
		}
}
