using System;
using System.Collections;
using EllaLinSoftware.TValue6Engine.Enums;

namespace TValueApp.Desktop.Utilities
{
    static public class EnumDataProvider
    {
        static public Array Filtered_TVCompoundPeriod(Type enumType)
        {
            // Removes TVCompoundPeriod.None from the choices. This assumes enumType is
            // TVCompoundPeriod; for any other type, Remove finds no match and nothing is taken
            // out.
            ArrayList filteredList = new ArrayList(Enum.GetValues(enumType));

            // Not certain why we don't want to allow the user to pick either "None"
            // but that's what TValue 5.x does.
            filteredList.Remove(TVCompoundPeriod.None);

            return filteredList.ToArray();
        }

        /// <summary>
        /// Returns every value of the enum, unfiltered, as an array suitable for binding.
        /// </summary>
        static public Array EnumeratedTypes(Type enumType)
        {
            ArrayList allValues = new ArrayList(Enum.GetValues(enumType));

            return allValues.ToArray();
        }
    }
}
