/*
 * Stores tile definitions in two levels, first by object type and then by reference Guid, and
 * answers lookups and key listings per type. A lookup on an unknown type or Guid returns false,
 * null or an empty array instead of throwing. AddDefinition stamps each new definition with its
 * type's entry count before the add. After a removal, RefreshComparers renumbers that type's
 * remaining definitions in their sorted order, so their indices run from 0 with no gap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RepTile
{
	/// <summary>
	/// Set of tile definitions.
	/// </summary>
	internal class TileSet
	{
		public Dictionary<Type, Dictionary<Guid, DefinitionObject>> Definitions = new Dictionary<Type, Dictionary<Guid, DefinitionObject>>();

		public TileSet()
		{

		}

		public bool ContainsDefinition(Type objectType, Guid referenceID)
		{
			if (Definitions.ContainsKey(objectType))
				if (Definitions[objectType].ContainsKey(referenceID))
					return true;

			return false;
		}

		public DefinitionObject GetDefinition(Type objectType, Guid referenceID)
		{
			if (Definitions.ContainsKey(objectType))
				if (Definitions[objectType].ContainsKey(referenceID))
					return Definitions[objectType][referenceID];

			return null;
		}

		/// <summary>
		/// Static holder, but each call puts a freshly allocated array in it, so arrays returned
		/// earlier are not overwritten.
		/// </summary>
		private static Guid[] defKeys;
		/// <summary>
		/// Return the guids of the definitions at index
		/// </summary>
		/// <param name="definitionType"></param>
		/// <returns></returns>
		public Guid[] GetDefinitionKeys(Type definitionType)
		{
			if (Definitions.ContainsKey(definitionType))
			{
				defKeys = new Guid[Definitions[definitionType].Keys.Count];
				Definitions[definitionType].Keys.CopyTo(defKeys, 0);
				return defKeys;
			}
			else
				return new Guid[0];
		}

		private static DefinitionObject[] defValues;
		public Guid[] GetSortedDefinitionKeys(Type definitionType)
		{

			if (Definitions.ContainsKey(definitionType))
			{

				defKeys = new Guid[Definitions[definitionType].Keys.Count];
				Definitions[definitionType].Keys.CopyTo(defKeys, 0);

				defValues = new DefinitionObject[Definitions[definitionType].Values.Count];
				Definitions[definitionType].Values.CopyTo(defValues, 0);

				// A Dictionary enumerates Keys and Values in the same order, so the two arrays
				// line up. Sorting the values array moves the matching Guids with it, which
				// returns the keys in the definitions' own comparison order.
				Array.Sort(defValues, defKeys);

				return defKeys;
			}
			else
				return new Guid[0];
		}

		public void RemoveDefinition(Type objectType, Guid referenceID)
		{
			if (Definitions.ContainsKey(objectType))
				if (Definitions[objectType].ContainsKey(referenceID))
				{
					Definitions[objectType].Remove(referenceID);
					// Removing an entry leaves a gap in the creation indices, so the remaining
					// definitions of this type are renumbered.
					RefreshComparers(objectType);
				}
		}

		public void AddDefinition(Type objectType, Guid referenceID, DefinitionObject definition)
		{
			if (!Definitions.ContainsKey(objectType))
				Definitions.Add(objectType, new Dictionary<Guid, DefinitionObject>());

			// The first definition of a type gets 0 and the third gets 2. With a duplicate
			// referenceID, the index is set before Add throws.
			definition.CreationIndex = Definitions[objectType].Count;

			Definitions[objectType].Add(referenceID, definition);
		}


		/// <summary>
		/// sort and give nicely ordered indices after adding/updating
		/// this is so not too much calculation needs to be done when displaying the palette
		/// </summary>
		/// <param name="objectType"></param>
		private void RefreshComparers(Type objectType)
		{
			List<DefinitionObject> defList = new List<DefinitionObject>();

			foreach ( DefinitionObject def in Definitions [ objectType ].Values )
			{
				defList.Add(def);
			}

			// Sorts by the definitions' own comparison.
			defList.Sort();

			for ( int i = 0; i<defList.Count; i ++ )
			{
				if (defList [ i ] != null)
				defList [ i ].CreationIndex = i;
			}
		}
	}
}
