/*
 * Gives the localized name of an enum value, looked up under the type's full name, a dot and the
 * value; a missing key returns the value unchanged.
 */
using System;                               // Type
using LazyBearTechnology;                   // LLBase

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaEnumNames
    {
        internal static string For(Type enumType, string value)
        {
            string key = enumType.FullName + "." + value;

            if (!LLBase.HasL(key))
            {
                return value;
            }

            return LLBase.L(key);
        }
    }
}
