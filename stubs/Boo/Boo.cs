// Stand-in for the Boo / UnityScript runtime that compiled scripts reference: a value is coerced
// to a type by a cast, or by conversion where it is convertible.
using System;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            return Convert.ChangeType(value, toType);
        }
    }
}

namespace UnityScript.Lang
{
    public static class UnityBuiltins { }
}
