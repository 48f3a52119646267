using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Targeting;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Stores the properties of a parameter, or its value in a configuration</summary>
    public class ParameterData
    {
        /// <summary>Separator of the tags and of the attributes names</summary>
        private const char Separator = ',';

        /// <summary>Parameter name</summary>
        [XmlAttribute] public string Name;
        /// <summary>Data kind</summary>
        [XmlAttribute][DefaultValue(DataKind.NONE)] public DataKind DataKind;
        /// <summary>Value, as text</summary>
        [XmlAttribute] public string Value;
        /// <summary>Determines if the value is stored</summary>
        [XmlIgnore] public bool ValueSpecified;
        /// <summary>Determines if the parameter is read-only</summary>
        [XmlAttribute] public bool ReadOnly;
        /// <summary>Determines if the read-only flag is stored</summary>
        [XmlIgnore] public bool ReadOnlySpecified;
        /// <summary>Default value, as text</summary>
        [XmlAttribute][DefaultValue(null)] public string DefaultValue;
        /// <summary>Minimum value: a value as text, or the name of the parameter that holds it</summary>
        [XmlAttribute][DefaultValue(null)] public string Min;
        /// <summary>Maximum value: a value as text, or the name of the parameter that holds it</summary>
        [XmlAttribute][DefaultValue(null)] public string Max;
        /// <summary>Name of the parameter that shows or hides this one</summary>
        [XmlAttribute][DefaultValue(null)] public string Visibility;
        /// <summary>Unit of measure</summary>
        [XmlIgnore] public UnitOfMeasure UoM;
        /// <summary>Unit of measure of the ISAI model</summary>
        [XmlIgnore] public long? ISAI_UoM;
        /// <summary>Symbol of the unit of measure, when given apart from the unit</summary>
        [XmlIgnore] public string UomSymbol;
        /// <summary>Attributes</summary>
        [XmlIgnore] public ParameterAttributes[] Attributes = new ParameterAttributes[0];
        /// <summary>Legacy attributes</summary>
        [XmlIgnore] public LegacyParameterAttributes[] LegacyAttributes = new LegacyParameterAttributes[0];
        /// <summary>Tags</summary>
        [XmlIgnore] public string[] Tags = new string[0];

        /// <summary>Unit of measure identifier, for serialization purposes</summary>
        [XmlAttribute("UoM")][DefaultValue(null)] public string UoMId
        {
            get => UoM?.Id;
            set => UoM = string.IsNullOrEmpty(value) ? null : UnitOfMeasure.Parse(value);
        }
        /// <summary>Attributes names, for serialization purposes</summary>
        [XmlAttribute("Attributes")][DefaultValue("")] public string AttributesString
        {
            get => Join(Attributes);
            set => Attributes = Split(value).Select(item => (ParameterAttributes)Enum.Parse(typeof(ParameterAttributes), item)).ToArray();
        }
        /// <summary>Legacy attributes names, for serialization purposes</summary>
        [XmlAttribute("LegacyAttributes")][DefaultValue("")] public string LegacyAttributesString
        {
            get => Join(LegacyAttributes);
            set => LegacyAttributes = Split(value).Select(item => (LegacyParameterAttributes)Enum.Parse(typeof(LegacyParameterAttributes), item)).ToArray();
        }
        /// <summary>Tags separated by commas</summary>
        [XmlAttribute("Tags")][DefaultValue("")] public string TagsString
        {
            get => Join(Tags);
            set => Tags = Split(value);
        }

        /// <summary>Determines if the parameter has a minimum or a maximum value</summary>
        [XmlIgnore] public bool HasLimits => !string.IsNullOrEmpty(Min) || !string.IsNullOrEmpty(Max);

        /// <summary>Constructor for serialization purposes only</summary>
        public ParameterData() { }
        /// <summary>Creates a new ParameterData object</summary>
        /// <param name="name">Parameter name.</param>
        public ParameterData(string name)
        {
            Name = name;
        }

        /// <summary>Joins the items with the separator</summary>
        private static string Join<TItem>(TItem[] items) => items == null ? string.Empty : string.Join(Separator.ToString(), items);

        /// <summary>Splits a text joined with the separator, skipping the blank items</summary>
        private static string[] Split(string text) => string.IsNullOrEmpty(text)
            ? new string[0]
            : text.Split(Separator).Select(item => item.Trim()).Where(item => item.Length > 0).ToArray();
    }
}
