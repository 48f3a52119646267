namespace ObvaVex.Commissioning.Mobile.ViewModels.DataModel
{
    /// <summary>
    /// The unit codes of a supervisor variable (SVVariable.Unit); an unknown unit reads as None (0).
    /// </summary>
    public static class SVVarUnit
    {
        public const int None = 0;
        public const int Celsius = 1;
        public const int CelsiusFahrenheit = 2;
        public const int Pascal = 3;
        public const int Volt = 4;
        public const int Bar = 5;
        public const int Hour = 6;
        public const int Minute = 7;
        public const int Second = 8;
        public const int PPM = 9;
        public const int Num = 10;
        public const int Day = 11;
        public const int Month = 12;
        public const int Year = 13;
        public const int Percentage = 14;
        public const int KgH = 15;
        public const int UsCm = 16;
        public const int Prh = 17;
        public const int PrhTemperature = 18;
        public const int BarPressure = 19;
        public const int Millisecond = 20;
        public const int PrhTemperature2 = 21;
        public const int Temperature = 22;
        public const int RPM = 23;
        public const int Ampere = 24;
        public const int TemperatureCurved = 25;
        public const int UnitStandard = 26;
        public const int Pressure = 27;
        public const int Kelvin = 28;
        public const int Step = 29;
    }
}
