namespace ObvaVex.Communication.CommMasterTypes
{
    /// <summary>
    /// Type of the communication encapsulation between
    /// DevMasterV2 and DevMasterV2Lev1
    /// </summary>
    public enum CommEncapsulationTypes
    {
        /// <summary>
        /// FRAMED
        /// </summary>
        Frames = 0,
        /// <summary>
        /// MODBUS RTU
        /// </summary>
        Modbus = 1,
        ModbusTcp = 2,
        /// <summary>
        /// NO ENCAPSULATION
        /// </summary>
        None = 3
    }
}
