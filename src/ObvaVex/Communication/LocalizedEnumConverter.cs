/*
 * Turns enum values into localized text using this assembly's Resources resource manager.
 */
using System;
using ObvaVex.Communication.Resources;


namespace ObvaVex.Communication
{
    internal class LocalizedEnumConverter : Components.Converters.ResourceEnumConverter
    {
        public LocalizedEnumConverter(Type type)
            : base(type, Resources.Resources.ResourceManager)
        {
        }
    }
}
