/*
 * Assignment helpers that store a new value only when it differs and report whether it changed, so
 * property setters mark the graphic dirty only on a real change.
 */
using System.Collections.Generic;

namespace RenlaNia.UI
{
    internal static class SetPropertyUtil 
    {
        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
                return false;
            currentValue = newValue;
            return true;
        }
        /// <summary>
        /// Null to non-null and non-null to null both count as changes; otherwise the current
        /// value's Equals decides.
        /// </summary>
        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return false;

            currentValue = newValue;
            return true;
        }
    }
}
