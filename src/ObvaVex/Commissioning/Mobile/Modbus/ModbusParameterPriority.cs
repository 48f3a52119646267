namespace ObvaVex.Commissioning.Mobile.Modbus
{
    /// <summary>
    /// How often a <see cref="ModbusWatch"/> is read while monitored: the seconds between two reads (0: every polling cycle)
    /// </summary>
    public enum ModbusParameterPriority
    {
        RealTime                    = 0,
        Normal                      = 1,
        High                        = 2,
        Default                     = 30,
        Low                         = 90,
        CodeParameter               = 300,
    }
}
