/*
 * Loads the scene named string_1, adding it to the open scenes when bool_1 is set and replacing
 * the current scene otherwise.
 */
using UnityEngine;

namespace Obvatia.ActionBox {
	public class LoadSceneAction: BaseAction {
		
		public LoadSceneAction(ActionInfo action): base(action) {
		}

		public override void Execute(GameObject gameObj) {
			if (action.bool_1)
				Application.LoadLevelAdditive(action.string_1);
			else
				Application.LoadLevel(action.string_1);
		}
	}
}
