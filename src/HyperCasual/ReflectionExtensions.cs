/*
 * Reports whether a member carries at least one attribute of type T, also searching inherited
 * attributes when inherit is true.
 */
using System;
using System.Reflection;
using System.Linq;

namespace HyperCasual
{
    public static class ReflectionExtensions
    {
        public static bool HasCustomAttribute<T>(
            this MemberInfo mi, bool inherit
        ) where T : Attribute
        {
            return mi
                .GetCustomAttributes(typeof(T), inherit)
                .Any();
        }
    }
}
