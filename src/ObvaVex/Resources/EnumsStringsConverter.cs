/*
 * Passes the given enum type and the EnumsStrings resource manager to ResourceEnumConverter.
 */
namespace ObvaVex.Resources
{
    using ObvaVex.Resources;
    using ObvaVex.Components.Converters;
    using System;

    public class EnumsStringsConverter : ResourceEnumConverter
    {
        public EnumsStringsConverter(Type type) : base(type, EnumsStrings.ResourceManager) { }
    }
}
