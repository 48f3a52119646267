namespace ObvaVex.Commissioning.Mobile.ViewModels.DataModel
{
    /// <summary>
    /// The category codes of a supervisor variable (SVVariable.Category); a blank category reads as General (1).
    /// </summary>
    public static class SVVarCategory
    {
        public const int General = 1;
        public const int Commands = 2;
        public const int AlarmAndDigitalOutputsConfiguration = 3;
        public const int ConfigurationParameters = 4;
        public const int FanParameters = 5;
        public const int ProbeParameters = 6;
        public const int CompressorSolenoidParameters = 7;
        public const int Alarms = 8;
        public const int Outputs = 9;
        public const int Inputs = 10;
        public const int TimeBands = 11;
        public const int AnalogInputOffsetSetpoint = 12;
        public const int DigitalInputStatus = 13;
        public const int SystemStatus = 14;
        public const int MainParameters = 15;
        public const int RegulationParameters = 16;
        public const int RTCParameters = 17;
        public const int ServiceTools = 18;
        public const int NominalLoadsPower = 19;
        public const int ValveParameters = 20;
        public const int SetpointParameters = 21;
        public const int PlantPowerTACalibration = 22;
        public const int EnablingLoadsShedding = 23;
        public const int SheddingPriority = 24;
        public const int EnablingLoadsLightSensor = 25;
        public const int EnablingLoadsDuringSTDTimeBands = 26;
        public const int EnablingLoadsDuringSPLTimeBands = 27;
        public const int EnablingLoadsOutOfTimeBands = 28;
        public const int DutyCycleFunction = 29;
        public const int MinimumOffTime = 30;
        public const int MaximumOffTime = 31;
        public const int MinimumOnTime = 32;
        public const int RateBands = 33;
        public const int Counters = 34;
        public const int SafetyParameters = 35;
        public const int DefrostParameters = 36;
        public const int HACCP = 37;
        public const int tLANParameters = 38;
        public const int pLANParameters = 39;
        public const int OutsideAlarm = 40;
        public const int HACCPAlarm = 41;
        public const int HardwareAlarm = 42;
        public const int CompressorAlarm = 43;
        public const int DefrostAlarm = 44;
        public const int PressureAlarm = 45;
        public const int TemperatureAlarm = 46;
        public const int ConnectionAlarm = 47;
        public const int FanAlarm = 48;
        public const int CircuitAlarm = 49;
        public const int EEVAlarm = 50;
        public const int MaintenanceAlarm = 51;
        public const int HumidityAlarm = 52;
        public const int HumidifierAlarm = 53;
        public const int ConsumptionAlarm = 54;
        public const int Other = 55;
        public const int Log = 56;
        public const int DefrostScheduling = 57;
        public const int EEV_Configuration = 58;
        public const int EEV_Setpoints = 59;
        public const int EEV_Alarms = 60;
        public const int EEV_Other = 61;
    }
}
