using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    [XmlRoot("Conversion")]
    public sealed class ConversionInfo
    {
        public const int NO_UOM_INDEX = 0;
        public const string NO_UOM_ID = "NONE";

        #region Variables

        [XmlArrayItem("Unit", IsNullable = false)]
        public ConversionUnit[] Units { get; set; }

        [XmlArrayItem("Converter", IsNullable = false)]
        public ConversionConverter[] Converters { get; set; }

        [XmlArrayItem("Zone", IsNullable = false)]
        public ConversionZone[] Zones { get; set; }

        private Dictionary<string, ConversionUnit> unitsTable;
        private Dictionary<string, ConversionConverter> convertersTable;
        private readonly Dictionary<string, ConversionPair[]> conversionsFromTable = new Dictionary<string, ConversionPair[]>();
        private readonly Dictionary<string, ConversionPair[]> conversionsToTable = new Dictionary<string, ConversionPair[]>();

        #endregion

        #region Default instance

        private static ConversionInfo @default;
        public static ConversionInfo Default
        {
            get
            {
                if (@default == null)
                {
                    XDocument document = AssemblyUtils.GetEmbeddedXml(System.Reflection.Assembly.GetExecutingAssembly(), "ConversionDefault.cdef");
                    @default = (document != null) ? ConversionInfo.Load(document) : null;
                }
                return @default;
            }
        }

        #endregion

        #region Public Methods

        public static ConversionInfo Load(XDocument document)
        {
            return document.Root.FromXml<ConversionInfo>();
        }

        public bool HasConversions(string id)
        {
            if (string.IsNullOrEmpty(id)) return false;
            var conversions = GetConversionsFrom(UnitOfMeasure.Parse(id));
            if (conversions == null || conversions.Length == 0) return false;
            return true;
        }

        public ConversionPair[] GetConversionsFrom(UnitOfMeasure fromUnit)
        {
            if (fromUnit == null) return new ConversionPair[] { };
            ConversionPair[] value;
            if (!conversionsFromTable.TryGetValue(fromUnit.Id, out value))
            {
                var list = new List<ConversionPair>();
                foreach (var zone in Zones)
                {
                    var converter = zone.GetConverterFrom(fromUnit);
                    if (converter != null)
                    {
                        list.Add(new ConversionPair(zone, converter));
                    }
                }
                value = list.ToArray();
                conversionsFromTable.Add(fromUnit.Id, value);
            }
            return value;
        }

        public ConversionPair[] GetConversionsTo(UnitOfMeasure toUnit)
        {
            if (toUnit == null) return new ConversionPair[] { };
            ConversionPair[] value;
            if (!conversionsToTable.TryGetValue(toUnit.Id, out value))
            {
                var list = new List<ConversionPair>();
                foreach (var zone in Zones)
                {
                    var converter = zone.GetConverterTo(toUnit);
                    if (converter != null)
                    {
                        list.Add(new ConversionPair(zone, converter));
                    }
                }
                value = list.ToArray();
                conversionsToTable.Add(toUnit.Id, value);
            }
            return value;
        }

        public ConversionConverter GetConverter(UnitOfMeasure fromUnit, UnitOfMeasure toUnit)
        {
            if (convertersTable == null)
            {
                var table = new Dictionary<string, ConversionConverter>();
                foreach (var item in Units)
                {
                    var uom = new BasicUnitOfMeasure(item.Id, item.RefId, "", 0, 1);
                    var converter = new ConversionConverter(uom, uom) { Factor = 1, FactorSpecified = true, Offset = 0 };
                    table.Add(converter.Id, converter);
                }
                foreach (var item in Converters)
                {
                    table.Add(item.Id, item);
                }
                convertersTable = table;
            }
            string key = ConversionConverter.GetConverterId(fromUnit, toUnit);
            ConversionConverter value;
            if (!convertersTable.TryGetValue(key, out value))
            {
                UnitOfMeasure.Simplify(ref fromUnit, ref toUnit);
                foreach (var item in convertersTable.Values)
                {
                    if (item.FromUnit.MatchBase(fromUnit) && item.ToUnit.MatchBase(toUnit))
                    {
                        value = item;
                        break;
                    }
                }
                if (value != null)
                {
                    convertersTable.Add(key, value);
                }
            }
            return value;
        }

        public ConversionConverter GetConverterFrom(string zoneId, UnitOfMeasure fromUnit)
        {
            var zone = GetZone(zoneId);
            if (zone != null)
            {
                var converter = zone.GetConverterFrom(fromUnit);
                if (converter != null)
                {
                    return GetConverter(converter.FromUnit, converter.ToUnit);
                }
            }
            return null;
        }

        public ConversionConverter GetConverterTo(string zoneId, UnitOfMeasure toUnit)
        {
            var zone = GetZone(zoneId);
            if (zone != null)
            {
                var converter = zone.GetConverterTo(toUnit);
                if (converter != null)
                {
                    return GetConverter(converter.FromUnit, converter.ToUnit);
                }
            }
            return null;
        }

        public ConversionUnit GetOrAddUnit(string id)
        {
            ConversionUnit value;
            if (unitsTable == null)
            {
                var table = new Dictionary<string, ConversionUnit>();
                foreach (var item in Units)
                {
                    table.Add(item.Id, item);
                }
                unitsTable = table;
            }
            if (!unitsTable.TryGetValue(id, out value))
            {
                value = new ConversionUnit() { Id = id, IsUnknown = true };
                unitsTable.Add(id, value);
            }
            return value;
        }

        public ConversionUnit GetUnit(string id)
        {
            return Units.FirstOrDefault(item => item.Id == id);
        }

        public ConversionUnit GetUnit(int idx)
        {
            return Units.FirstOrDefault(item => item.Idx == idx);
        }

        public ConversionZone GetZone(int value)
        {
            return Zones.FirstOrDefault(item => item.Value == value);
        }

        public ConversionZone GetZone(string id)
        {
            return Zones.FirstOrDefault(item => item.Id == id);
        }

        #endregion
    }
}
