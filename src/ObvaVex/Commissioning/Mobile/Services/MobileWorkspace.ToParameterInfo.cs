/*
 * Turns a controller variable definition into a ParameterInfo in one static pass. It fills the
 * name, access, limits, default, attribute flags, category label, unit symbol and data kind, in
 * that order. Limits and default are scaled by 0.1 for Float variables, and a named reference
 * limit replaces the numeric one. Custom category and unit text take precedence over the enum
 * lookups. The method keeps no shared state, and a null result for an unsupported type is its only
 * failure signal.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.ViewModels;
using System;
using System.Linq;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using File2CFHelper.HighLevel.CF;
using File2CFHelper.HighLevel.CT;
using ObvaVex.Commissioning.Mobile.DataModels;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using Pribero.Compiler.DataModel;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using File2CFHelper.HighLevel;


namespace ObvaVex.Commissioning.Mobile.Services
{
    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        /// <summary>
        /// Builds every field before the type switch. An unsupported Type makes it return null and
        /// discard the object, so callers must check for null rather than expect an exception.
        /// </summary>
        internal static ParameterInfo ToParameterInfo(SVVariable variable)
        { 
            ParameterInfo v = new ParameterInfo();
            v.Name = variable.Name;
            // Only the exact Read value marks the parameter read-only; any other RW value leaves
            // it writable.
            v.ReadOnly = variable.RW == SVVarRW.Read;
            // A blank MaxRifName gives the numeric limit as text: a Float variable with Max 250
            // gives about 25, and other types keep their stored value. A non-blank MaxRifName is
            // copied as is, so Max may hold a reference name instead of a number. ToString() uses
            // the current culture, so the decimal separator can vary by device.
            v.Max = String.IsNullOrWhiteSpace(variable.MaxRifName) ? (variable.Max * (variable.Type == SVVarType.Float ? 0.1f : 1)).ToString() : variable.MaxRifName;
            // Same rule as Max: the numeric Min is scaled by 0.1 only for Float, unless MinRifName
            // supplies a reference name.
            v.Min = String.IsNullOrWhiteSpace(variable.MinRifName) ? (variable.Min * (variable.Type == SVVarType.Float ? 0.1f : 1)).ToString() : variable.MinRifName;
            // The default has no reference-name alternative; it is always the numeric value,
            // scaled like the limits, so a Float default of 55 becomes about 5.5.
            v.DefaultValue = (variable.Default * (variable.Type == SVVarType.Float ? 0.1f : 1)).ToString();
            // Assignment rather than OR, so PrivetAccess is the only flag unless the Boolean check
            // below adds UserBool.
            v.Attributes = (uint)(ParameterAttributes.PrivetAccess);
            if (variable.Type == SVVarType.Boolean)
            {
                v.Attributes |= (uint)ParameterAttributes.UserBool;
            }

            // A non-blank CustomCategory replaces the enum label entirely, and Category is then
            // ignored.
            if (String.IsNullOrWhiteSpace(variable.CustomCategory))
            {
                // A Category missing from these cases leaves TagsString unassigned by this method,
                // since the switch has no default branch.
                switch (variable.Category)
                {
                    case SVVarCategory.General:
                        v.TagsString = "General";
                        break;
                    case SVVarCategory.Commands:
                        v.TagsString = "Commands";
                        break;
                    case SVVarCategory.AlarmAndDigitalOutputsConfiguration:
                        v.TagsString = "Alarm and digital inputs configuration";
                        break;
                    case SVVarCategory.ConfigurationParameters:
                        v.TagsString = "Configuration parameters";
                        break;
                    case SVVarCategory.FanParameters:
                        v.TagsString = "Fan parameters";
                        break;
                    case SVVarCategory.ProbeParameters:
                        v.TagsString = "Probe parameters";
                        break;
                    case SVVarCategory.CompressorSolenoidParameters:
                        v.TagsString = "Compressor/solenoid parameters";
                        break;
                    case SVVarCategory.Alarms:
                        v.TagsString = "Alarms";
                        break;
                    case SVVarCategory.Outputs:
                        v.TagsString = "Outputs";
                        break;
                    case SVVarCategory.Inputs:
                        v.TagsString = "Inputs";
                        break;
                    case SVVarCategory.TimeBands:
                        v.TagsString = "Time bands";
                        break;
                    case SVVarCategory.AnalogInputOffsetSetpoint:
                        v.TagsString = "Analog inputs offset and set point";
                        break;
                    case SVVarCategory.DigitalInputStatus:
                        v.TagsString = "Digital inputs status";
                        break;
                    case SVVarCategory.SystemStatus:
                        v.TagsString = "System status";
                        break;
                    case SVVarCategory.MainParameters:
                        v.TagsString = "Main parameters";
                        break;
                    case SVVarCategory.RegulationParameters:
                        v.TagsString = "Regulation parameters";
                        break;
                    case SVVarCategory.RTCParameters:
                        v.TagsString = "RTC parameters";
                        break;
                    case SVVarCategory.ServiceTools:
                        v.TagsString = "Service tools";
                        break;
                    case SVVarCategory.NominalLoadsPower:
                        v.TagsString = "Nominal loads power";
                        break;
                    case SVVarCategory.ValveParameters:
                        v.TagsString = "Valve parameters";
                        break;
                    case SVVarCategory.SetpointParameters:
                        v.TagsString = "Setpoint parameters";
                        break;
                    case SVVarCategory.PlantPowerTACalibration:
                        v.TagsString = "Plant power and TA calibration";
                        break;
                    case SVVarCategory.EnablingLoadsShedding:
                        v.TagsString = "Enabling loads shedding";
                        break;
                    case SVVarCategory.SheddingPriority:
                        v.TagsString = "Shedding priority";
                        break;
                    case SVVarCategory.EnablingLoadsLightSensor:
                        v.TagsString = "Enabling loads through light sensor";
                        break;
                    case SVVarCategory.EnablingLoadsDuringSTDTimeBands:
                        v.TagsString = "Enabling loads at STANDARD time bands";
                        break;
                    case SVVarCategory.EnablingLoadsDuringSPLTimeBands:
                        v.TagsString = "Enabling loads at SPECIAL time bands";
                        break;
                    case SVVarCategory.EnablingLoadsOutOfTimeBands:
                        v.TagsString = "Enabling loads out of time bands (from DI n.6)";
                        break;
                    case SVVarCategory.DutyCycleFunction:
                        v.TagsString = "Duty cycle function";
                        break;
                    case SVVarCategory.MinimumOffTime:
                        v.TagsString = "Minimum OFF time";
                        break;
                    case SVVarCategory.MaximumOffTime:
                        v.TagsString = "Maximum OFF time";
                        break;
                    case SVVarCategory.MinimumOnTime:
                        v.TagsString = "Minimum ON time";
                        break;
                    case SVVarCategory.RateBands:
                        v.TagsString = "Rate bands";
                        break;
                    case SVVarCategory.Counters:
                        v.TagsString = "Counters";
                        break;
                    case SVVarCategory.SafetyParameters:
                        v.TagsString = "Safety parameters";
                        break;
                    case SVVarCategory.DefrostParameters:
                        v.TagsString = "Defrost parameters";
                        break;
                    case SVVarCategory.HACCP:
                        v.TagsString = "HACCP";
                        break;
                    // tLAN and pLAN variables get the same label, so both fall under one shared
                    // category.
                    case SVVarCategory.tLANParameters:
                        v.TagsString = "pLAN/tLAN parameters";
                        break;
                    case SVVarCategory.pLANParameters:
                        v.TagsString = "pLAN/tLAN parameters";
                        break;
                    case SVVarCategory.OutsideAlarm:
                        v.TagsString = "Outside alarm";
                        break;
                    case SVVarCategory.HACCPAlarm:
                        v.TagsString = "HACCP alarm";
                        break;
                    case SVVarCategory.HardwareAlarm:
                        v.TagsString = "Hardware alarm";
                        break;
                    case SVVarCategory.CompressorAlarm:
                        v.TagsString = "Compressor alarm";
                        break;
                    case SVVarCategory.DefrostAlarm:
                        v.TagsString = "Defrost alarm";
                        break;
                    case SVVarCategory.PressureAlarm:
                        v.TagsString = "Pressure alarm";
                        break;
                    case SVVarCategory.TemperatureAlarm:
                        v.TagsString = "Temperature alarm";
                        break;
                    case SVVarCategory.ConnectionAlarm:
                        v.TagsString = "Connection alarm";
                        break;
                    case SVVarCategory.FanAlarm:
                        v.TagsString = "Fan alarm";
                        break;
                    case SVVarCategory.CircuitAlarm:
                        v.TagsString = "Circuit alarm";
                        break;
                    case SVVarCategory.EEVAlarm:
                        v.TagsString = "EEV alarm";
                        break;
                    case SVVarCategory.MaintenanceAlarm:
                        v.TagsString = "Maintenance alarm";
                        break;
                    case SVVarCategory.HumidityAlarm:
                        v.TagsString = "Humidity alarm";
                        break;
                    case SVVarCategory.HumidifierAlarm:
                        v.TagsString = "Humidifier alarm";
                        break;
                    case SVVarCategory.ConsumptionAlarm:
                        v.TagsString = "Consumption alarm";
                        break;
                    case SVVarCategory.Other:
                        v.TagsString = "Other";
                        break;
                    case SVVarCategory.Log:
                        v.TagsString = "Log";
                        break;
                    case SVVarCategory.DefrostScheduling:
                        v.TagsString = "Defrost scheduling";
                        break;
                    case SVVarCategory.EEV_Configuration:
                        v.TagsString = "EEV-configuration";
                        break;
                    case SVVarCategory.EEV_Setpoints:
                        v.TagsString = "EEV-setpoint";
                        break;
                    case SVVarCategory.EEV_Alarms:
                        v.TagsString = "EEV-alarms";
                        break;
                    case SVVarCategory.EEV_Other:
                        v.TagsString = "EEV-other";
                        break;
                }
            }
            else
            {
                v.TagsString = variable.CustomCategory;
            }

            // A non-blank CustomUnit is used verbatim, and Unit is then ignored.
            if (String.IsNullOrWhiteSpace(variable.CustomUnit))
            {
                // Unlike the category switch, this one has a default branch, so UomSymbol is
                // always assigned here.
                switch (variable.Unit)
                {
                    case SVVarUnit.Celsius:
                        v.UomSymbol = "C";
                        break;
                    case SVVarUnit.CelsiusFahrenheit:
                        v.UomSymbol = "C/F";
                        break;
                    case SVVarUnit.Pascal:
                        v.UomSymbol = "Pa";
                        break;
                    case SVVarUnit.Volt:
                        v.UomSymbol = "V";
                        break;
                    case SVVarUnit.Bar:
                        v.UomSymbol = "bar";
                        break;
                    case SVVarUnit.Hour:
                        v.UomSymbol = "hour";
                        break;
                    case SVVarUnit.Minute:
                        v.UomSymbol = "min";
                        break;
                    case SVVarUnit.Second:
                        v.UomSymbol = "sec";
                        break;
                    case SVVarUnit.PPM:
                        v.UomSymbol = "ppm";
                        break;
                    case SVVarUnit.Num:
                        v.UomSymbol = "num";
                        break;
                    case SVVarUnit.Day:
                        v.UomSymbol = "day";
                        break;
                    case SVVarUnit.Month:
                        v.UomSymbol = "month";
                        break;
                    case SVVarUnit.Year:
                        v.UomSymbol = "year";
                        break;
                    case SVVarUnit.Percentage:
                        v.UomSymbol = "%";
                        break;
                    case SVVarUnit.KgH:
                        v.UomSymbol = "Kg / h";
                        break;
                    case SVVarUnit.UsCm:
                        v.UomSymbol = "uS / cm";
                        break;
                    case SVVarUnit.Prh:
                        v.UomSymbol = "% Rh";
                        break;
                    case SVVarUnit.PrhTemperature:
                        v.UomSymbol = "% Rh - %";
                        break;
                    case SVVarUnit.BarPressure:
                        v.UomSymbol = "bar / PSI";
                        break;
                    case SVVarUnit.Millisecond:
                        v.UomSymbol = "ms";
                        break;
                    case SVVarUnit.PrhTemperature2:
                        v.UomSymbol = "% Rh – C";
                        break;
                    case SVVarUnit.Temperature:
                        v.UomSymbol = "% -C / F";
                        break;
                    case SVVarUnit.RPM:
                        v.UomSymbol = "RPM / 30";
                        break;
                    case SVVarUnit.Ampere:
                        v.UomSymbol = "A";
                        break;
                    case SVVarUnit.TemperatureCurved:
                        v.UomSymbol = "% -C";
                        break;
                    case SVVarUnit.UnitStandard:
                        v.UomSymbol = "°C / °F / barg";
                        break;
                    case SVVarUnit.Pressure:
                        v.UomSymbol = "barg";
                        break;
                    case SVVarUnit.Kelvin:
                        v.UomSymbol = "K";
                        break;
                    case SVVarUnit.Step:
                        v.UomSymbol = "steps";
                        break;
                    // None and any unlisted unit both give an empty symbol, so the parameter is
                    // shown without a unit.
                    case SVVarUnit.None:
                    default:
                        v.UomSymbol = string.Empty;
                        break;
                }
            }
            else
            {
                v.UomSymbol = variable.CustomUnit;
            }

            // Boolean is stored as an integer kind, matching the UserBool flag set earlier. Only
            // Float gets SingleFloat, which is also the only type whose limits were scaled.
            switch (variable.Type)
            {
                case SVVarType.Integer:
                case SVVarType.Boolean:
                    v.DataKind = DataKind.Integer;
                    break;
                case SVVarType.Float:
                    v.DataKind = DataKind.SingleFloat;
                    break;
                // For the Signed type the Signed flag picks the 16-bit kind: true gives Int16,
                // false gives UInt16. Its limits and default were not scaled by 0.1.
                case SVVarType.Signed:
                    if (variable.Signed)
                    {
                        v.DataKind = DataKind.Int16;
                    }
                    else
                    {
                        v.DataKind = DataKind.UInt16;
                    }
                    break;
                // Any other type ends the conversion with null, even though the earlier fields
                // were already computed.
                default:
                    return null;
            }

            return v;
        }

        /// <summary>
        /// Holds a node name and its Exists value; both are strings, so Exists is text, not a bool.
        /// </summary>
        private class FilterRow
        {
            public string Node { get; set; }

            public string Exists { get; set; }
        }

        /// <summary>
        /// Pairs two Parameter objects, one under ParamName and one under ParamCode, so they can be
        /// passed as a unit.
        /// </summary>
        public class ParamNameCode
        {
            public Parameter ParamName { get; set; }
            public Parameter ParamCode { get; set; }
        }
    }
}
