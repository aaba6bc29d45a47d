using System;
using System.Collections.Generic;
using Obvatia.ActionBox;

namespace Obvatia {
	/// <summary>
	/// An object of an ActionBOX that carries an id: a game object entry, an event or an action.
	/// Registered objects are kept by type and id.
	/// </summary>
	[Serializable]
	public abstract class NamedObject {
		public int id;
		[NonSerialized]
		public NamedObject parent;
		
		static Dictionary<NamedObjectType, Dictionary<int, NamedObject>> registry = new Dictionary<NamedObjectType, Dictionary<int, NamedObject>>();
		
		NamedObjectType ObjectType {
			get {
				if (this is GameObjectInfo)
					return NamedObjectType.GameObject;
				if (this is EventInfo)
					return NamedObjectType.EventInfo;
				return NamedObjectType.Action;
			}
		}
		
		public void Register(NamedObject parent) {
			this.parent = parent;
			if (!registry.ContainsKey(ObjectType))
				registry[ObjectType] = new Dictionary<int, NamedObject>();
			registry[ObjectType][id] = this;
			RegisterChilds();
		}
		
		public static void Unregister(NamedObjectType type, int id) {
			if (registry.ContainsKey(type))
				registry[type].Remove(id);
		}
		
		public abstract void RegisterChilds();
		
		protected virtual string GetPonibleName() {
			return ObjectType.ToString() + " " + id;
		}
		
		public override string ToString() {
			return GetPonibleName();
		}
		
		/// <summary>
		/// Objects of another type are never equal; objects of one type are equal by id.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null || obj.GetType() != GetType())
				return false;
			return ((NamedObject)obj).id == id;
		}
		
		public override int GetHashCode() {
			return id;
		}
	}
}
