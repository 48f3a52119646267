/*
 * Looks up a converter in this zone's Converters for a given unit, either by the unit a converter
 * starts from or, through reversed converters, by the unit it should produce. Each direction
 * builds its dictionary from Converters on the first call and keeps it, so Converters must be set
 * before that call and later changes to the array are not seen. A lookup tries the unit's full Id
 * first, then falls back to the Unit value of a basic unit or of each part of a composite one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Defines a set of conversions between selected units.
    /// </summary>
    public sealed class ConversionZone
    {
        /// <summary>
        /// Converters keyed by FromUnitId, filled on the first GetConverterFrom call.
        /// </summary>
        private Dictionary<string, ConversionConverter> convertersFromTable;
        /// <summary>
        /// Reversed converters keyed by their ToUnitId, filled on the first GetConverterTo call.
        /// </summary>
        private Dictionary<string, ConversionConverter> convertersToTable;

        /// <summary>
        /// Gets the identifier of the target.
        /// </summary>
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets value by for the targeting.
        /// </summary>
        [XmlAttribute]
        public int Value { get; set; }

        /// <summary>
        /// The list of converters.
        /// </summary>
        [XmlArrayItem("Converter", IsNullable = false)]
        public ConversionConverter[] Converters { get; set; }

        /// <summary>
        /// Gets a converter for a conversion.
        /// </summary>
        /// <param name="fromUnit">The from unit reference.</param>
        /// <returns>Returns the converter from the unit.</returns>
        public ConversionConverter GetConverterFrom(UnitOfMeasure fromUnit)
        {
            ConversionConverter converterByFrom;
            if (convertersFromTable == null)
            {
                var byFromDict = new Dictionary<string, ConversionConverter>();
                foreach (var unit in Converters)
                {
                    // Dictionary.Add throws if two converters share a FromUnitId, so each origin
                    // unit may appear only once in the zone.
                    byFromDict.Add(unit.FromUnitId, unit);
                }
                convertersFromTable = byFromDict;
            }

            // An exact match on the whole unit Id, composite or not, wins over any match on its
            // parts.
            if (convertersFromTable.TryGetValue(fromUnit.Id, out converterByFrom))
            {
                return converterByFrom;
            }

            if (fromUnit.IsComposite)
            {
                var compFrom = fromUnit as CompositeUnitOfMeasure;
                // Parts are tried in the order of Units, and the first part with a converter
                // decides the result.
                foreach (var item in compFrom.Units)
                {
                    if (convertersFromTable.TryGetValue(item.Unit, out converterByFrom))
                    {
                        return converterByFrom;
                    }
                }
            }
            else
            {
                var compFrom = fromUnit as BasicUnitOfMeasure;
                if (convertersFromTable.TryGetValue(compFrom.Unit, out converterByFrom))
                {
                    return converterByFrom;
                }
            }

            // Null means no converter in this zone fits the unit.
            return null;
        }

        /// <summary>
        /// Gets an inverse converter for a conversion.
        /// </summary>
        /// <param name="toUnit">The to unit reference.</param>
        /// <returns>Returns the converter to the unit.</returns>
        public ConversionConverter GetConverterTo(UnitOfMeasure toUnit)
        {
            ConversionConverter converterByTo;
            if (convertersToTable == null)
            {
                var byToDict = new Dictionary<string, ConversionConverter>();
                // Reverse swaps the units, so each key here is the original converter's
                // FromUnitId; two converters with the same origin make Add throw.
                foreach (var unit in Converters.Select(item => item.Reverse()))
                {
                    byToDict.Add(unit.ToUnitId, unit);
                }

                convertersToTable = byToDict;
            }

            if (convertersToTable.TryGetValue(toUnit.Id, out converterByTo))
            {
                return converterByTo;
            }

            // Same fallback as GetConverterFrom, checked against the reversed table.
            if (toUnit.IsComposite)
            {
                var compTo = toUnit as CompositeUnitOfMeasure;
                foreach (var item in compTo.Units)
                {
                    if (convertersToTable.TryGetValue(item.Unit, out converterByTo))
                    {
                        return converterByTo;
                    }
                }
            }
            else
            {
                var compTo = toUnit as BasicUnitOfMeasure;
                if (convertersToTable.TryGetValue(compTo.Unit, out converterByTo))
                {
                    return converterByTo;
                }
            }

            // Null means no reversed converter produces this unit.
            return null;
        }

        /// <inheritdoc/>
        public override string ToString() => Id;
    }
}
