/*
 * A PlayMaker state action that, on entering its state, reads one row of the GameData_Objectives
 * component on a chosen GameObject and copies that row's values into FSM variables. The requested
 * index is first wrapped into the row range, then only the output variables that are bound get
 * written. The action ends in the same frame it starts.
 */
using System;

using UnityEngine;

using HutongGames.PlayMaker;

using Google2u;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Gets the specified entry in the GameData_Objectives Database By Index.")]
    [ActionCategory("Google2u")]
    public class GetGameData_ObjectivesDataByIndex : FsmStateAction
    {

		[UIHint(UIHint.Variable)]
		[Tooltip("The object that contains the GameData_Objectives database.")]
		[RequiredField]
        public FsmGameObject databaseObj;

        [UIHint(UIHint.Variable)]
		[RequiredField]
		[Tooltip("Row index of the entry you wish to retrieve.")]
		public FsmInt rowIndex;

		[UIHint(UIHint.Variable)]
		[Tooltip("Row ID of the entry.")]
		public FsmString rowName;
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the _CompoundRarity in a int variable.")]
		public FsmInt _CompoundRarity;
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the _CompoundName in a string variable.")]
		public FsmString _CompoundName;
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the _CompoundSymbol in a string variable.")]
		public FsmString _CompoundSymbol;
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the _Element1 in a string variable.")]
		public FsmString _Element1;
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the _Element2 in a string variable.")]
		public FsmString _Element2;
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the _Element3 in a string variable.")]
		public FsmString _Element3;

		/// <summary>
		/// Clears the inspector bindings so that a freshly added or reset action starts with no
		/// database, index or outputs assigned.
		/// </summary>
		public override void Reset()
        {
			databaseObj = null;
			rowIndex = null;
			_CompoundRarity = null;
			_CompoundName = null;
			_CompoundSymbol = null;
			_Element1 = null;
			_Element2 = null;
			_Element3 = null;
		}

        public override void OnEnter()
        {
            if (databaseObj != null && rowIndex != null)
            {
                var data = databaseObj.Value.GetComponent<GameData_Objectives>();
                int index = rowIndex.Value;

                int rowCount = data.Rows.Count;
                // Wraps the index modulo the row count, so out-of-range values cycle instead of
                // failing; with 5 rows, -2 becomes 3 and 7 becomes 2.
                while (index < 0)
                {
                    index += rowCount;
                }
                while (index > rowCount - 1)
                {
                    index -= rowCount;
                }

                var row = data.Rows[index];
                // rowNames is read at the same index as Rows, so the two lists are treated as
                // parallel.
                if (rowName != null) rowName.Value = data.rowNames[index];
				// Each null check skips outputs left unbound in the editor.
				if (_CompoundRarity != null) _CompoundRarity.Value = row._CompoundRarity;
				if (_CompoundName != null) _CompoundName.Value = row._CompoundName;
				if (_CompoundSymbol != null) _CompoundSymbol.Value = row._CompoundSymbol;
				if (_Element1 != null) _Element1.Value = row._Element1;
				if (_Element2 != null) _Element2.Value = row._Element2;
				if (_Element3 != null) _Element3.Value = row._Element3;
			}

            // Runs whether or not a row was read, so the state's next action proceeds after one
            // pass.
            Finish();
        }
    }
}
