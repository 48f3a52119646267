/*
 * Shows each value of an enum as the string resource named "<EnumType>_<Value>", for example
 * "ModbusKind_CoilStatus", and falls back to the value name when the resource has no such string.
 * A text shown this way converts back to its value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace ObvaVex.Components.Converters
{
    /// <summary>
    /// Implements an <see cref="EnumConverter"/> that takes the enum values texts from a resource.
    /// </summary>
    public class ResourceEnumConverter : EnumConverter
    {
        #region Attributes

        private readonly ResourceManager resourceManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceEnumConverter"/> class.
        /// </summary>
        /// <param name="type">The enum type.</param>
        /// <param name="resourceManager">The resource holding the values texts.</param>
        public ResourceEnumConverter(Type type, ResourceManager resourceManager)
            : base(type)
        {
            this.resourceManager = resourceManager;
        }

        #endregion

        #region Overrides

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && EnumType.IsInstanceOfType(value))
                return GetText(value, culture);

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (var item in Enum.GetValues(EnumType))
                {
                    if (GetText(item, culture) == text)
                        return item;
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        #endregion

        #region Helpers

        private string GetText(object value, CultureInfo culture)
        {
            var name = value.ToString();
            return resourceManager.GetString($"{EnumType.Name}_{name}", culture) ?? name;
        }

        #endregion
    }
}
