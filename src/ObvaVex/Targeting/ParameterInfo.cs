using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public class ParameterInfo
    {
        private const int DEFAULT_DATA_KIND_CODE = 0;
        public const char VALUES_SEPARATOR = ',';
        private const int OLD_DELTACELSIUS_INDEX = 6000;
        private const int NEW_DELTACELSIUS_INDEX = 198;

        #region Properties

        [XmlAttribute("N")]
        public string Name { get; set; }

        [XmlAttribute("T"), DefaultValue(DEFAULT_DATA_KIND_CODE)]
        public int DataKindCode
        {
            get { return DataKindExtensions.GetCode(DataKind); }
            set { DataKind = DataKindExtensions.GetKind(value); }
        }

        [XmlIgnore]
        public DataKind DataKind { get; set; } = DataKindExtensions.GetKind(DEFAULT_DATA_KIND_CODE);

        [XmlIgnore]
        public bool ReadOnly { get; set; } = false;

        [XmlAttribute("R"), DefaultValue(0)]
        public int ReadOnlyInt
        {
            get { return ReadOnly ? 1 : 0; }
            set { ReadOnly = value == 1; }
        }

        [XmlAttribute("m"), DefaultValue("")]
        public string Min { get; set; } = string.Empty;

        [XmlAttribute("M"), DefaultValue("")]
        public string Max { get; set; } = string.Empty;

        [XmlAttribute("V"), DefaultValue("")]
        public string DefaultValue { get; set; } = string.Empty;

        [XmlIgnore]
        public string UoM
        {
            get
            {
                if (UoMIndex == 0) return string.Empty;

                int uomIndex = UoMIndex;

                // Manual conversion of units with same code but other idx.
                if (uomIndex == OLD_DELTACELSIUS_INDEX)
                {
                    uomIndex = NEW_DELTACELSIUS_INDEX;
                }

                return ConversionInfo.Default.GetUnit(uomIndex)?.Id;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    UoMIndex = 0;
                    return;
                }

                int uomIndex = ConversionInfo.Default.GetUnit(value)?.Idx ?? 0;

                // Manual conversion of units with same code but other idx.
                if (uomIndex == NEW_DELTACELSIUS_INDEX)
                {
                    uomIndex = OLD_DELTACELSIUS_INDEX;
                }

                UoMIndex = uomIndex;
            }
        }

        [XmlIgnore]
        public long? ISAI_UoM { get; set; }

        [XmlIgnore]
        public string UomSymbol { get; set; }

        [XmlAttribute("A"), DefaultValue(0L)]
        public uint Attributes { get; set; }

        [XmlAttribute("LA"), DefaultValue(0)]
        public uint LegacyAttributes { get; set; }

        private string logVariable = null;
        [XmlAttribute("LV")]
        public string LogVariable
        {
            get { return (logVariable == null) ? (logVariable = Name) : logVariable; }
            set { logVariable = value; }
        }
        [XmlIgnore]
        public bool LogVariableSpecified
        {
            get { return !Name.Equals(LogVariable); }
        }

        [XmlAttribute("U"), DefaultValue(0)]
        public int UoMIndex { get; set; }

        [XmlIgnore]
        public string[] Tags { get; private set; } = new string[] { };

        [XmlIgnore, DefaultValue("")]
        public string TagsString
        {
            get { return string.Join(VALUES_SEPARATOR.ToString(), Tags); }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Tags =
                        value
                        .Split(VALUES_SEPARATOR)
                        .Where(s => !string.IsNullOrWhiteSpace(s))
                        .ToArray();
                }
                else Tags = new string[] { };
            }
        }

        #endregion
    }
}
