using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using ObvaVex.Utils;
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Commissioning info object
    /// </summary>
    [XmlRoot("CI")]
    public class CommissioningInfo
    {
        /// <summary>
        /// NFC layout name
        /// </summary>
        public const string NfcLayoutName = "NFC";

        /// <summary>
        /// Parameters layout name
        /// </summary>
        public const string ParametersLayoutName = "Parameters";

        /// <summary>
        /// Application info
        /// </summary>
        [XmlElement("I")]
        public ApplicationInfo Info { get; set; }

        /// <summary>
        /// File version
        /// </summary>
        [XmlAttribute("V")]
        public string Version { get; set; } = "1.0";

        /// <summary>
        /// Device information
        /// </summary>
        [XmlElement("DI")]
        public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo();

        /// <summary>
        /// If Device info was specified or its the default device info
        /// </summary>
        [XmlIgnore]
        public bool DeviceInfoSpecified { get { return !DeviceInfo.Equals(Targeting.DeviceInfo.Default); } }

        /// <summary>
        /// List of parameters
        /// </summary>
        [XmlArray("PS")]
        [XmlArrayItem("P")]
        public ParameterInfo[] Parameters { get; set; } = new ParameterInfo[0];

        /// <summary>
        /// List of displays
        /// </summary>
        [XmlArray("LS")]
        [XmlArrayItem("L")]
        public CommissioningLayoutInfo[] Layouts { get; set; } = new CommissioningLayoutInfo[0];

        /// <summary>
        /// List of alarms
        /// </summary>
        [XmlArray("AS")]
        [XmlArrayItem("A")]
        public ParametersAlarmInfo[] Alarms { get; set; } = new ParametersAlarmInfo[0];

        /// <summary>
        /// List of active alarms
        /// </summary>
        [XmlArray("ACS")]
        [XmlArrayItem("A")]
        public ParametersAlarmActiveInfo[] AlarmsActive { get; set; } = new ParametersAlarmActiveInfo[0];

        /// <summary>
        /// List of logs
        /// </summary>
        [XmlArray("LG")]
        [XmlArrayItem("L")]
        public ParametersLogInfo[] Logs { get; set; } = new ParametersLogInfo[0];

        /// <summary>
        /// Gets parameter
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ParameterInfo GetParameter(string name)
        {
            return Parameters.FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// Gets a layout
        /// </summary>
        public CommissioningLayoutInfo GetLayout(string name)
        {
            return Layouts.FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// Gets layout of that kind
        /// </summary>
        public List<CommissioningLayoutInfo> GetLayout(CommissioningLayoutType type)
        {
            return Layouts.Where(item => item.Type == type).ToList();
        }

        /// <summary>
        /// Saves serialized file
        /// </summary>
        /// <param name="filePath"></param>
        public void Save(string filePath)
        {
            XmlUtils.ToXml(this, filePath, true, false, false);
        }

        /// <summary>
        /// Validates all values
        /// </summary>
        /// <returns></returns>
        public string Validate()
        {
            string ret = null;
            string currentPar = string.Empty;

            foreach (var par in Parameters)
            {
                currentPar = par.Name;

                ret = ValidatePar(par, out var validateInfo);

                if (!string.IsNullOrEmpty(ret))
                {
                    break;
                }

                if (validateInfo.MinPresent && validateInfo.MaxPresent)
                {
                    if (validateInfo.Min > validateInfo.Max)
                    {
                        ret = string.Format(TargetingStrings.MinMustBeLessThanMax_0_1, validateInfo.Min, validateInfo.Max);
                        break;
                    }
                    else if (validateInfo.DefaultPresent && (validateInfo.Default < validateInfo.Min || validateInfo.Default > validateInfo.Max))
                    {
                        ret = string.Format(TargetingStrings.DefaultMustBeBetweenMinMax_0_1_2, validateInfo.Default, validateInfo.Min, validateInfo.Max);
                        break;
                    }
                }
            }

            return string.IsNullOrEmpty(ret)
                ? ret
                : ret + " (" + TargetingStrings.Parameter + ": " + currentPar + ")";
        }

        /// <summary>
        /// Validate parameters
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        private string ValidatePar(ParameterInfo par, out ParValidateInfo info)
        {
            info = default;

            var ret = ValidateValue(par.DefaultValue, par.DataKind, out var val, out info.DefaultPresent);

            if (!string.IsNullOrEmpty(ret))
            {
                return ret + " (" + TargetingStrings.DefaultValue + " = " + par.DefaultValue + ")";
            }
            else
            {
                info.Default = val;
            }

            ret = ValidateValue(par.Min, par.DataKind, out val, out info.MinPresent);

            if (!string.IsNullOrEmpty(ret))
            {
                return ret + " (" + TargetingStrings.MinimumValue + " = " + par.Min + ")";
            }
            else
            {
                info.Min = val;
            }

            ret = ValidateValue(par.Max, par.DataKind, out val, out info.MaxPresent);

            if (!string.IsNullOrEmpty(ret))
            {
                return ret + " (" + TargetingStrings.MaximumValue + " = " + par.Max + ")";
            }
            else
            {
                info.Max = val;
            }

            return ret;
        }

        /// <summary>
        /// Parse value section to primitive
        /// </summary>
        /// <param name="value"></param>
        /// <param name="kind"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        private string ValidateValue(string value, DataKind kind, out double val, out bool present)
        {
            var ret = string.Empty;
            present = false;
            val = double.NaN;

            if (!string.IsNullOrEmpty(value) && GetParameter(value) == null)
            {
                ret = DataTypeConverter.TryParseValue(value, kind, out ValueUnion p);

                if (string.IsNullOrEmpty(ret))
                {
                    val = p.ToValue<double>(kind);
                    present = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Deserializes commissioning info from file path
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static CommissioningInfo Load(string filePath)
        {
            return XmlUtils.FromXml<CommissioningInfo>(filePath);
        }

        /// <summary>
        /// Deserializes commissioning info from a buffer
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static CommissioningInfo Load(byte[] buffer)
        {
            return XmlUtils.FromXml<CommissioningInfo>(buffer);
        }

        /// <summary>
        /// Auxiliar for validation
        /// </summary>
        private struct ParValidateInfo
        {
            public double Default;
            public double Min;
            public double Max;
            public bool DefaultPresent;
            public bool MinPresent;
            public bool MaxPresent;
        }
    }
}
