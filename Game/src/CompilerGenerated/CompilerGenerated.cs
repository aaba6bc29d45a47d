/*
 * Lets delegates that take a GameObject be used where an Action<object> is expected. Adapt wraps
 * the given delegate in a new adapter and returns that adapter's Invoke method. Invoke sends any
 * argument that is not a GameObject through the Boo runtime's coercion, then casts it and calls
 * the stored delegate. The two classes differ only in the delegate type they wrap.
 */
namespace CompilerGenerated
{
    using System;
    using System.Runtime.CompilerServices;
    using Boo.Lang.Runtime;
    using UnityEngine;
    using UnityScript.Lang;

    [Serializable]
    internal sealed class GameObjectHandlerAdapter
    {
        protected GameObjectAction handler;

        public GameObjectHandlerAdapter(GameObjectAction from)
        {
            this.handler = from;
        }

        public void Invoke(object obj)
        {
            // Null is not a GameObject, so it also goes to Coerce; the cast below throws if Coerce
            // returns some other non-null object.
            if (!(obj is GameObject))
            {
                obj = RuntimeServices.Coerce(obj, typeof(GameObject));
            }
            this.handler((GameObject) obj);
        }

        public static Action<object> Adapt(GameObjectAction from)
        {
            return new GameObjectHandlerAdapter(from).Invoke;
        }
    }

    [Serializable]
    internal sealed class GameObjectCallbackAdapter
    {
        protected GameObjectCallback handler;

        public GameObjectCallbackAdapter(GameObjectCallback from)
        {
            this.handler = from;
        }

        public void Invoke(object obj)
        {
            if (!(obj is GameObject))
            {
                obj = RuntimeServices.Coerce(obj, typeof(GameObject));
            }
            this.handler((GameObject) obj);
        }

        public static Action<object> Adapt(GameObjectCallback from)
        {
            return new GameObjectCallbackAdapter(from).Invoke;
        }
    }
}
