namespace ObvaVex.Data.Enums
{
    /// <summary>
    /// Modbus memory areas, as numbered in the Kind of a <see cref="Targeting.ParameterLayoutInfo"/>.
    /// </summary>
    public enum ModbusKind
    {
        /// <summary>
        /// Coils (read/write bits).
        /// </summary>
        Coil = 0,

        /// <summary>
        /// Discrete inputs (read-only bits).
        /// </summary>
        DiscreteInput = 1,

        /// <summary>
        /// Holding registers (read/write words).
        /// </summary>
        HoldingRegister = 2,

        /// <summary>
        /// Input registers (read-only words).
        /// </summary>
        InputRegister = 3
    }
}
