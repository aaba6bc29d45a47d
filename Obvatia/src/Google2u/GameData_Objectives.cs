/*
 * Holds the compound objectives as rows built in code. Each GameData_ObjectivesRow carries a
 * rarity, a display name, a formula written with plain digits and up to three element symbols, and
 * GameData_Objectives lists ten rows in a fixed order. Callers read a row by its index in Rows, so
 * Rows and rowNames must be kept in the same order when a compound is added, removed or moved.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Google2u {
	/// <summary>
	/// One compound of the objectives table. An unused third element is the string "null".
	/// </summary>
	[System.Serializable]
	public class GameData_ObjectivesRow {
		/// <summary>
		/// Rarity runs from 1 to 10 here, one more than the row's index in Rows.
		/// </summary>
		public int _CompoundRarity;
		public string _CompoundName;
		public string _CompoundSymbol;
		public string _Element1;
		public string _Element2;
		public string _Element3;
		
		public GameData_ObjectivesRow(int rarity, string name, string symbol, string element1, string element2, string element3) {
			_CompoundRarity = rarity;
			_CompoundName = name;
			_CompoundSymbol = symbol;
			_Element1 = element1;
			_Element2 = element2;
			_Element3 = element3;
		}
	}
	
	/// <summary>
	/// The game's table of compounds to make; rowNames is in the same order as Rows.
	/// </summary>
	public class GameData_Objectives : MonoBehaviour {
		public string[] rowNames = {
			"Water", "Methane", "LithiumSulphate", "SulphurDioxide", "IronIodide",
			"CopperNitrate", "PotassiumFluoride", "SodiumChloride", "CalciumCarbonate", "FranciumFluoride"
		};
		
		/// <summary>
		/// Formulas keep plain digits, so "Li2SO4" stays as written until something such as
		/// GameManager.SubscriptCompoundNumbers converts it for display.
		/// </summary>
		public List<GameData_ObjectivesRow> Rows = new List<GameData_ObjectivesRow> {
			new GameData_ObjectivesRow(1, "Water", "H2O", "H", "O", "null"),
			new GameData_ObjectivesRow(2, "Methane", "CH4", "C", "H", "null"),
			new GameData_ObjectivesRow(3, "Lithium Sulphate", "Li2SO4", "Li", "S", "O"),
			new GameData_ObjectivesRow(4, "Sulphur Dioxide", "SO2", "S", "O", "null"),
			new GameData_ObjectivesRow(5, "Iron Iodide", "FeI2", "Fe", "I", "null"),
			new GameData_ObjectivesRow(6, "Copper Nitrate", "CuNO3", "Cu", "N", "O"),
			new GameData_ObjectivesRow(7, "Potassium Fluoride", "KF", "K", "F", "null"),
			new GameData_ObjectivesRow(8, "Sodium Chloride", "NaCl", "Na", "Cl", "null"),
			new GameData_ObjectivesRow(9, "Calcium Carbonate", "CaCO3", "Ca", "C", "O"),
			new GameData_ObjectivesRow(10, "Francium Fluoride", "FrF", "Fr", "F", "null")
		};
	}
}
