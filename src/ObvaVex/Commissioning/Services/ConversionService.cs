using ObvaVex.Components.ViewModels;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using System;

namespace ObvaVex.Commissioning.Services
{
    public class ConversionService : DisposableEntity
    {
        public ConversionZone ConversionZone { get; set; }

        public ConversionZone[] AvailableZones => ConversionInfo.Default.Zones;

        public ConversionService()
        {
            ConversionZone = AvailableZones[0];
        }

        /// <summary>
        /// Gets the converted value given a UoM.
        /// </summary>
        public ValueUnion ConvertValueFrom(ValueUnion valueToConvert, DataKind dataKind, UnitOfMeasure uom)
        {
            if (uom == null)
                return valueToConvert;

            // 1. Gets the converter from the given UoM. We get the target UoM
            var converter = ConversionInfo.Default.GetConverterFrom(ConversionZone.Id, uom);
            var origUnit = uom;
            if (converter != null)
                origUnit = converter.ToUnit;

            return ConvertValue(valueToConvert, dataKind, converter, uom, origUnit);
        }

        /// <summary>
        /// Converts a value in UoM units to the converter target UoM.
        /// </summary>
        public ValueUnion ConvertValueTo(ValueUnion valueToConvert, DataKind dataKind, UnitOfMeasure uom)
        {
            if (uom == null)
                return valueToConvert;

            // 1. Gets the converter to the wished UoM. We get the source UoM
            var converter = ConversionInfo.Default.GetConverterTo(ConversionZone.Id, uom);
            var orignalUnit = uom;
            if (converter != null)
                orignalUnit = converter.FromUnit;

            return ConvertValue(valueToConvert, dataKind, converter, orignalUnit, uom);
        }

        /// <summary>
        /// Gets the UoM symbol given a UnitOfMeasure in current Zone.
        /// </summary>
        public string GetSymbol(UnitOfMeasure uom)
        {
            if (uom == null)
                return string.Empty;

            var unitId = uom.Id;
            var converter = ConversionInfo.Default.GetConverterFrom(ConversionZone.Id, uom);
            if (converter != null)
                unitId = converter.ToUnitId;
            var convertedUnit = ConversionInfo.Default.GetOrAddUnit(unitId);
            return convertedUnit.Symbol;
        }

        private ValueUnion ConvertValue(ValueUnion valueToConvert, DataKind dataKind, ConversionConverter converter, UnitOfMeasure fromUnit, UnitOfMeasure toUnit)
        {
            if (converter == null)
                return valueToConvert;

            // 2.1. Applies fromUnit multiplier
            double mu1 = 1;
            if (!fromUnit.Match(converter.FromUnit))
            {
                var bu = fromUnit as BasicUnitOfMeasure;
                if (bu != null)
                    mu1 *= Math.Pow(10, bu.MultiplierPower * bu.Degree);
            }

            // 2.2. Applies inverted toUnit multiplier
            double mu2 = 1;
            if (!toUnit.Match(converter.ToUnit))
            {
                var bu = toUnit as BasicUnitOfMeasure;
                if (bu != null)
                    mu2 /= Math.Pow(10, bu.MultiplierPower * bu.Degree);
            }

            // 3. Converts the value in base units, considering multiplier 1.
            if (dataKind.MatchWith(DataKind.SHORT_INT_Full))
                return new ValueUnion((long)Math.Round((valueToConvert.LINT * mu1 * converter.Factor + converter.Offset) * mu2));
            else if (dataKind.MatchWith(DataKind.UNSIGNED_INT_Full))
                return new ValueUnion((ulong)Math.Round((valueToConvert.ULINT * mu1 * converter.Factor + converter.Offset) * mu2));
            else if (dataKind.MatchWith(DataKind.REAL))
                return new ValueUnion((float)((valueToConvert.REAL * mu1 * converter.Factor + converter.Offset) * mu2));
            else if (dataKind.MatchWith(DataKind.LREAL))
                return new ValueUnion((valueToConvert.LREAL * mu1 * converter.Factor + converter.Offset) * mu2);

            // 4. No conversion available
            return valueToConvert;
        }
    }
}
