/*
 * Base type for all actions: it keeps the ActionInfo it was built from, which Execute applies to a
 * given object.
 */
using UnityEngine;

namespace Obvatia.ActionBox {
	public abstract class BaseAction {
		protected ActionInfo action;

		public abstract void Execute(GameObject gameObj);

		public BaseAction(ActionInfo action) {
			this.action = action;
		}
	}
}
