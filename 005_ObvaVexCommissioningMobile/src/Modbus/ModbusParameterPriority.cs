namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum ModbusParameterPriority
    {
        RealTime                    = 0,
        High                        = 2,
        Default                     = 30,
        Low                         = 90,
    }
}
