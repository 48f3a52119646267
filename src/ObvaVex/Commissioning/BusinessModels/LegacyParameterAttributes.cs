using System;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Attributes of the parameters of legacy applications, stored apart from the <see cref="Targeting.ParameterAttributes"/>.
    /// </summary>
    [Flags]
    public enum LegacyParameterAttributes : uint
    {
        None = 0x00000000,

        /// <summary>
        /// The parameter selects the unit of measure of the device.
        /// </summary>
        UnitOfMeasure = 1 << 0
    }
}
