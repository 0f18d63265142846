using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ADPhotoEditor.Utils
{
    public static class EnumHelper
    {
        /// <summary>
        /// A generic extension method that aids in reflecting 
        /// and retrieving any attribute that is applied to an `Enum`.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // Looks up the field named by ToString and reads only that field's own
            // DescriptionAttribute (no inheritance).
            var attribute = value
                .GetType()
                .GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault() as DescriptionAttribute;

            // Falls back to the member name when no Description is set, e.g. AppMode.Search gives
            // "Search".
            if (attribute != null)
                return attribute.Description;
            else
                return value.ToString();
        }
    }
}
