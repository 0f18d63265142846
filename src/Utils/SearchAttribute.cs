/*
 * Describes one attribute that a search can match on. A built-in one takes the enum member name as
 * its attribute name and the member's Description text as its display name. A custom one uses the
 * given name for both. ToString returns the display name, so a list shows it directly.
 */
using System.ComponentModel;

namespace ADPhotoEditor.Utils
{
    public class SearchAttribute
    {
        public enum BuiltInAttributes
        {
            [Description("Common name (cn)")]
            cn = 1,

            [Description("Username (sAMAccountName)")]
            sAMAccountName = 2,

            [Description("Ambiguous Name Resolution (anr)")]
            anr = 3,

            [Description("Email address (mail)")]
            mail = 4,

            [Description("Employee ID (employeeID)")]
            employeeID = 5
        }
        
        public bool IsBuiltInAttribute { get; set; }
        public string AttributeName { get; set; }
        public string DisplayName { get; set; }

        public SearchAttribute(BuiltInAttributes builtInAttributes)
        {
            AttributeName = builtInAttributes.ToString();
            DisplayName = builtInAttributes.GetDescription();
            IsBuiltInAttribute = true;
        }

        public SearchAttribute(string attributeName)
        {
            AttributeName = attributeName;
            // IsBuiltInAttribute keeps its default of false for custom names.
            DisplayName = attributeName;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
