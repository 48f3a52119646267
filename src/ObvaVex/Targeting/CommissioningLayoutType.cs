namespace ObvaVex.Targeting
{
    public enum CommissioningLayoutType : int
    {
        // keep coherency between these elements 
        Parameters = 0,
        Nfc = 1,
        Modbus = 2,
        Pribero = 3,
        Log = 4,
        AlarmLog = 5,
        Menu = 6,
        Single = 7,

        // Other names of the types above
        LastValidation = Nfc,
        ModbusRTU = Modbus,
        LogManagement = Log
    }
}
