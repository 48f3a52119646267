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
        None = 3,
        /// <summary>
        /// THE DEFAULT ENCAPSULATION OF THE COMMUNICATION TYPE
        /// </summary>
        UseMasterSetting = 4,

        // Other names of the encapsulations above
        Sscp = Frames,
        SSCPWithoutTCP = Frames,
        UseModbusRTUOverMaster = Modbus
    }
}
