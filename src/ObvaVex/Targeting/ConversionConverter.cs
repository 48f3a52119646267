using System;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Converts a value between to units of measure.
    /// </summary>
    public sealed class ConversionConverter : IEquatable<ConversionConverter>
    {
        private string fromUnitId;
        private UnitOfMeasure fromUnit;
        private string toUnitId;
        private UnitOfMeasure toUnit;

        /// <summary>
        /// Gets the identifier of the converter.
        /// </summary>
        [XmlIgnore]
        public string Id => GetConverterId(FromUnitId, ToUnitId);

        /// <summary>
        /// Gets the origin unit id.
        /// </summary>
        [XmlElement("FromUnit")]
        public string FromUnitId
        {
            get => FromUnit.Id;
            set => fromUnitId = value;
        }

        /// <summary>
        /// Gets the origin unit.
        /// </summary>
        [XmlIgnore]
        public UnitOfMeasure FromUnit
        {
            get
            {
                if (fromUnit == null)
                {
                    fromUnit = UnitOfMeasure.Parse(fromUnitId);
                }
                return fromUnit;
            }
            private set => fromUnit = value;
        }

        /// <summary>
        /// Gets the destination unit id.
        /// </summary>
        [XmlElement("ToUnit")]
        public string ToUnitId
        {
            get => ToUnit.Id;
            set => toUnitId = value;
        }

        /// <summary>
        /// Gets the destination unit.
        /// </summary>
        [XmlIgnore]
        public UnitOfMeasure ToUnit
        {
            get
            {
                if (toUnit == null)
                {
                    toUnit = UnitOfMeasure.Parse(toUnitId);
                }
                return toUnit;
            }
            private set => toUnit = value;
        }

        /// <summary>
        /// Gets if the Factor is specified.
        /// </summary>
        public bool FactorSpecified
        {
            get => Factor != 0;
            set => Factor = value ? Factor : 0;
        }

        /// <summary>
        /// A factor to apply to a value in ToUnit.
        /// </summary>
        public double Factor { get; set; }

        /// <summary>
        /// An Offset value for convert a value in ToUnit.
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConversionConverter"/>.
        /// </summary>
        public ConversionConverter() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConversionConverter"/>.
        /// </summary>
        public ConversionConverter(UnitOfMeasure fromUnit, UnitOfMeasure toUnit)
        {
            FromUnit = fromUnit;
            ToUnit = toUnit;
        }

        /// <summary>
        /// Gets the converter identifier.
        /// </summary>
        /// <param name="fromUnitId">The converter origin unit id.</param>
        /// <param name="toUnitId">The converter destination unit id.</param>
        /// <returns>Returns the converter identifier.</returns>
        public static string GetConverterId(string fromUnitId, string toUnitId) => fromUnitId + "_TO_" + toUnitId;

        /// <summary>
        /// Gets the converter identifier.
        /// </summary>
        /// <param name="fromUnit">The converter origin unit id.</param>
        /// <param name="toUnit">The converter destination unit id.</param>
        /// <returns>Returns the converter identifier.</returns>
        public static string GetConverterId(UnitOfMeasure fromUnit, UnitOfMeasure toUnit)
        {
            var fromUnitId = fromUnit.Id;
            if (!fromUnit.IsComposite)
            {
                var baseFromUnit = fromUnit as BasicUnitOfMeasure;
                if (!string.IsNullOrEmpty(baseFromUnit.UnitRef))
                {
                    fromUnitId = baseFromUnit.UnitRef;
                }
            }
            else
            {
                var compFromUnit = fromUnit as CompositeUnitOfMeasure;
                foreach (var unit in compFromUnit.Units)
                {
                    if (!string.IsNullOrEmpty(unit.UnitRef))
                    {
                        fromUnitId = fromUnitId.Replace(unit.Id, unit.UnitRef);
                    }
                }
            }

            var toUnitId = toUnit.Id;
            if (!toUnit.IsComposite)
            {
                var baseToUnit = toUnit as BasicUnitOfMeasure;
                if (!string.IsNullOrEmpty(baseToUnit.UnitRef))
                {
                    toUnitId = baseToUnit.UnitRef;
                }
            }
            else
            {
                var compToUnit = toUnit as CompositeUnitOfMeasure;
                foreach (var unit in compToUnit.Units)
                {
                    if (!string.IsNullOrEmpty(unit.UnitRef))
                    {
                        toUnitId = toUnitId.Replace(unit.Id, unit.UnitRef);
                    }
                }
            }

            return fromUnitId + "_TO_" + toUnitId;
        }

        /// <inheritdoc/>
        public bool Equals(ConversionConverter other)
            => other != null
               && other.FromUnit.Equals(this.FromUnit)
               && other.ToUnit.Equals(this.ToUnit)
               && other.Factor == this.Factor
               && other.Offset == this.Offset;

        /// <inheritdoc/>
        public override string ToString() => Id;

        /// <summary>
        /// Reverse the argument order.
        /// </summary>
        public ConversionConverter Reverse() => new ConversionConverter(this.ToUnit, this.FromUnit);
    }
}
