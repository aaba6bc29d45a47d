using System;
using System.Collections.Generic;
using UnityEngine;

namespace RepTile
{
	/// <summary>
	/// IDMap is a serializable object that represents the current mapping of TileObjectTypes and key bytes as was
	/// valid in a certain map file. The data stored in the tile objects itself is a byte that can only represent
	/// 256 values and the referenceGuid of a tile definition.
	/// Single tiles instantiated in a layer can then easily know which tileset they came from, what the type is
	/// and which level to set upon rebuilding the map.
	/// </summary>

	[Serializable]
	internal class IDMap : ISerializationCallbackReceiver
	{
		[SerializeField]
		public string tileSetName; // storing just the tileset name for now but we can insert a path here later without breaking

		[NonSerialized]
		public TileSet tileSet;

		public IDMap GetCopy ()
		{
			IDMap copy = new IDMap();
			copy.tileSetName = tileSetName;
			// The tileset reference is shared with the source, while the byte-to-guid tables below
			// are rebuilt so edits to the copy leave the source's tables untouched.
			copy.tileSet = tileSet;

			
			foreach ( Type key in IDs.Keys)
			{
				copy.IDs.Add(key, new IDHash());

				foreach ( byte key2 in IDs[key].hash.Keys )
				{
					copy.IDs[key].hash.Add(key2, IDs[key].hash[key2]);
				}

			}

			return copy;

		}

		/// <summary>
		/// This is so serialized so that we don't end up holding the typename strings two 
		/// times in memory while running during OnAfterDeserialize
		/// </summary>

		[SerializeField]
		private List<string> typeStringList = new List<string>(); // wtb. tuple
		[SerializeField]
		private List<IDHash> idHashList = new List<IDHash>(); // wtb tuple

		/// <summary>
		/// Use this to get the definition from a tile that exists in the world
		/// </summary>

		public DefinitionObject GetDefinition(TileObject tileObject)
		{
			Guid id = GetID(tileObject.GetType(), tileObject.KeyByte);

			// The tileset is not serialized, so after loading it is resolved lazily by name on
			// first lookup.
			if (tileSet ==  null)
				tileSet = Core.TileSets.GetTileSet(tileSetName);

			if (tileSet != null)
				return tileSet.GetDefinition(tileObject.GetType(), id);
			else
				return null;

		}

		public bool HasValidDefinition(TileObject tileObject)
		{
			Guid id = GetID(tileObject.GetType(), tileObject.KeyByte);

			// Resolved by name like GetDefinition, as the tileset is not serialized.
			if (tileSet == null)
				tileSet = Core.TileSets.GetTileSet(tileSetName);

			if (tileSet.ContainsDefinition(tileObject.GetType(), id))
				return true;
			else
				return false;
		}

		public Guid GetID(TileObject tileObject)
		{
			return GetID(tileObject.GetType(), tileObject.KeyByte);
		}

		[NonSerialized]
		public Dictionary<Type, IDHash> IDs = new Dictionary<Type, IDHash>();

		public Guid GetID(Type objectType, byte keyByte)
		{
			if (IDs.ContainsKey(objectType))
				if (IDs[objectType].hash.ContainsKey(keyByte))
					return IDs[objectType].hash[keyByte];

			// An unmapped type or byte yields Guid.Empty, which the tileset lookups then treat as
			// an unknown definition.
			return Guid.Empty;
		}

		public byte GetByte(Type objectType, Guid referenceID)
		{
			if (IDs.ContainsKey(objectType))
				if (IDs[objectType].hash.ContainsValue(referenceID))
					return IDs[objectType].GetByte(referenceID);

			// Zero means "no mapping"; mapped bytes are always 1..255, so 0 never refers to a real
			// definition.
			return 0;
		}

		public byte TryMapNewID(Type objectType, Guid referenceID)
		{

			if (!IDs.ContainsKey(objectType))
				IDs.Add(objectType, new IDHash());

			// Reuses the existing byte when this guid is already mapped, so a definition keeps one
			// byte per type.
			byte output = IDs[objectType].GetByte(referenceID);

			if (output == 0)
			{

				output = NextFreeByte(objectType);

				// Zero means all 255 bytes are used; the guid then stays unmapped and callers
				// receive 0.
				if (output!= 0)
					IDs[objectType].hash.Add(output, referenceID);
			}

			return output;
		}

		/// <summary>
		/// Finds the lowest unused byte from 1 upward. Keys sorted as 1,2,4 return 3; 1..255 all
		/// taken returns 0.
		/// </summary>
		private byte NextFreeByte(Type objectType)
		{
			byte[] bytes = new byte[IDs[objectType].hash.Keys.Count];
			IDs[objectType].hash.Keys.CopyTo(bytes, 0);
			Array.Sort(bytes);

			int currentTest = 1;

			for (int i = 0; i < bytes.Length; i++ )
			{

				// Keys are unique, so the first sorted value that skips currentTest marks the gap.
				if (bytes[i] == currentTest)
					currentTest++;
				else
					break;

			}

			if (currentTest < 256)
				return (byte)currentTest;
			else
				return 0;
		}

		public void DumpInvalidBytes()
		{
			Dictionary<Type, List<byte>> bytes = GetInvalidBytes();

			DumpBytes(bytes);
		}

		public void ClearBytes ()
		{
			IDs = new Dictionary<Type, IDHash>();
		}

		public void DumpBytes(Dictionary<Type, List<byte>> bytesToDump)
		{
			foreach (Type key in bytesToDump.Keys)
			{
				if (IDs.ContainsKey(key))
				{
					for (int j = 0; j < bytesToDump[key].Count; j++)
					{
						if (IDs[key].hash.ContainsKey(bytesToDump[key][j]))
						{
							IDs[key].hash.Remove(bytesToDump[key][j]);
						}
					}

					// Types with no bytes left are dropped so the map holds no empty tables.
					if (IDs[key].hash.Count == 0)
						IDs.Remove(key);
				}
			}
		}

		/// <summary>
		/// Collect the bytes of this idmap whose definitions are not in the tileset.
		/// </summary>

		public Dictionary<Type, List<byte>> GetInvalidBytes()
		{
			Dictionary<Type, List<byte>> bytes = new Dictionary<Type, List<byte>>();

			Guid referenceGuid;

			foreach (Type key in IDs.Keys)
			{
				foreach (byte key2 in IDs[key].hash.Keys)
				{
					referenceGuid = IDs[key].hash[key2];

					// Resolved by name like GetDefinition, as the tileset is not serialized.
					if (tileSet == null)
						tileSet = Core.TileSets.GetTileSet(tileSetName);

					// With no tileset found by name every byte counts as invalid, so dumping then
					// would clear the whole map.
					if (tileSet == null || !tileSet.ContainsDefinition(key, referenceGuid))
					{
						if (!bytes.ContainsKey(key))
							bytes.Add(key, new List<byte>());

						if (!bytes[key].Contains(key2))
						{
							bytes[key].Add(key2);
						}
					}
				}
			}

			return bytes;
		}

		/// <summary>
		/// Serialization can't handle Dictionary and we use a Tuple Type struct in this case.
		/// </summary>

		public void OnBeforeSerialize()
		{
			typeStringList = new List<string>();
			idHashList = new List<IDHash>();

			foreach (Type key in IDs.Keys)
			{
				typeStringList.Add(key.ToString());
				idHashList.Add(IDs[key]);
			}
		}

		/// <summary>
		/// Serialization can't handle Dictionary and we use a Tuple Type struct in this case.
		/// </summary>

		public void OnAfterDeserialize()
		{
			IDs = new Dictionary<Type, IDHash>();

			// Lists of unequal length after loading mean the pairs cannot be matched, so the map
			// is left empty rather than partly filled.
			if (idHashList.Count < typeStringList.Count)
				return;

			Type type;

			for (int i = 0; i < typeStringList.Count; i++)
			{
				type = Type.GetType(typeStringList[i]);

				// Types that no longer resolve by name are skipped and their byte tables are lost.
				if (type != null && type != Type.Missing)
				{
					IDs.Add(type, idHashList[i]);
				}
			}
		}

		/// <summary>
		/// This class exists just to make deep copying easier
		/// </summary>

		[Serializable]
		public class IDHash : ISerializationCallbackReceiver
		{
			/// <summary>
			/// Linear reverse lookup over at most 255 entries; returns 0 when the guid is not
			/// mapped.
			/// </summary>
			public byte GetByte(Guid id)
			{
				foreach (byte key in hash.Keys)
				{
					if (hash[key] == id)
						return key;
				}

				return 0;
			}

			public Dictionary<byte, Guid> hash = new Dictionary<byte, Guid>();

			[SerializeField]
			private List<byte> bytes = new List<byte>();
			[SerializeField]
			private List<string> strings = new List<string>();

			public void OnBeforeSerialize()
			{
				bytes = new List<byte>();
				strings = new List<string>();

				foreach (byte key in hash.Keys)
				{
					bytes.Add(key);
					// Guids are stored as strings since Unity cannot serialize Guid; Guid(string)
					// reads that form back.
					strings.Add(hash[key].ToString());
				}
			}

			public void OnAfterDeserialize()
			{
				hash = new Dictionary<byte, Guid>();

				for (int i = 0; i < bytes.Count; i++)
				{
					hash.Add(bytes[i], new Guid(strings[i]));
				}
			}
		}
	}
}
