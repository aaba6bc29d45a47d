/*
 * Calls the method named string_1 on the target's scripts, or on the target and its children when
 * bool_1 is set. string_3 is passed as the argument when it is not empty, and nothing happens when
 * string_1 is empty.
 */
using UnityEngine;

namespace Obvatia.ActionBox {
    public class SendMessageAction: BaseAction {

        public SendMessageAction(ActionInfo action): base(action) {
        }
        
        public override void Execute(GameObject gameObj) {
			if (action.string_1 != string.Empty) {
				if (action.string_3 == string.Empty) {
					if (!action.bool_1) {
						gameObj.SendMessage(action.string_1);
					} else {
						gameObj.BroadcastMessage(action.string_1);
					}
				} else {
					if (!action.bool_1) {
						gameObj.SendMessage(action.string_1, action.string_3);
					} else {
						gameObj.BroadcastMessage(action.string_1, action.string_3);
					}
				}
			}
        }
    }
}
