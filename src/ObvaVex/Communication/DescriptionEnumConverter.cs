using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ObvaVex
{
    /// <summary>
    /// Shows each enum value as the text of its <see cref="DescriptionAttribute"/>, or its name
    /// </summary>
    public class DescriptionEnumConverter : EnumConverter
    {
        public DescriptionEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && EnumType.IsInstanceOfType(value))
                return GetDescription(value);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                var match = Enum.GetValues(EnumType).Cast<object>().FirstOrDefault(v => GetDescription(v) == text);
                if (match != null)
                    return match;
            }
            return base.ConvertFrom(context, culture, value);
        }

        private string GetDescription(object value)
        {
            var field = EnumType.GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }
    }
}
