/*
 * XAML markup extension that turns an enum type into an array of value/description pairs for use
 * as an items source. Each description comes from GetDescription, which falls back to the member
 * name when no Description attribute is present. A non-enum type makes Enum.GetValues throw when
 * ProvideValue runs.
 */
using System;
using System.Linq;
using System.Windows.Markup;

namespace ADPhotoEditor.Utils
{
    public class EnumBindingSourceExtension : MarkupExtension
    {
        private readonly Type _enumType;

        public EnumBindingSourceExtension(Type enumType)
        {
            _enumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return (from object enumValue in Enum.GetValues(_enumType)
                    select new EnumMember { Value = enumValue, Description = ((Enum)enumValue).GetDescription() }).ToArray();
        }

        public class EnumMember
        {
            public string Description { get; set; }
            public object Value { get; set; }
        }
    }
}
