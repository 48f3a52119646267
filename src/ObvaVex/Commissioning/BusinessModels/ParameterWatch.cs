using System;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Utils;
using ObvaVex.Utils.Extensions;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Represents the watch of a <see cref="Profile"/> parameter.
    /// </summary>
    public class ParameterWatch : RuntimeWatch
    {
        #region Properties
        private readonly ParameterData parameterData;
        public ParameterData ParameterData => parameterData;

        private readonly ParameterLayoutInfo layoutInfo;
        public ParameterLayoutInfo LayoutInfo => layoutInfo;

        /// <summary>
        /// Gets the name of the related parameter <see cref="ParameterData.Name"/>.
        /// </summary>
        public string Name => parameterData.Name;

        /// <summary>
        /// Gets the runtime memory <see cref="ParameterLayoutInfo.Dimension"/>.
        /// </summary>
        public override int Capacity => layoutInfo.Dimension;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new <see cref="ParameterWatch"/> instance with the provided layout <paramref name="parameterData"/>,
        /// from the indicated <paramref name="target"/>.
        /// </summary>
        /// <param name="target">The communication target.</param>
        /// <param name="parameterData">The parameter physical layout data.</param>
        public ParameterWatch(RuntimeTarget target, ParameterData parameterData, ParameterLayoutInfo layoutInfo) : base(target)
        {
            this.parameterData = parameterData;
            this.layoutInfo = layoutInfo;

            // Set initial values
            Expression = parameterData.Name;
            IsSampling = true;
            Update(target);
        }
        #endregion

        /// <inheritdoc />
        public override RuntimeWatch Clone()
        {
            return null;
        }

        /// <inheritdoc />
        public override string ValidateValue(ValueUnion value)
        {
            return DataTypeConverter.ValidateValue(value, DataKind, parameterData.Min, parameterData.Max, Capacity);
        }

        /// <inheritdoc />
        public override string GetTextValue()
        {
            return FormatValue(SelectedFormatter);
        }

        #region Methods
        /// <summary>
        /// Updates the watch layout with the information of the provided layout <paramref name="parameterData"/>.
        /// </summary>
        /// <param name="target">The communications target.</param>
        public override void Update(RuntimeTarget target)
        {
            // Get segment base memory address
            target.SegmentAddress.TryGetValue(layoutInfo.Segment, out uint baseAddress);

            // Add parameter data offset
            baseAddress += layoutInfo.Offset;

            // Get layout size
            uint size = 0;
            switch (parameterData.DataKind)
            {
                case DataKind.Enumeration:
                    size = 1;
                    break;
                case DataKind.String:
                case DataKind.OctetString:
                    size = DataTypeConverter.GetStringSize(Capacity, parameterData.DataKind);
                    break;
                default:
                    size = parameterData.DataKind.GetSizeBit().DivideSize(8);
                    break;
            }

            // Update layout to read parameter 
            UpdateLayout(target, Expression, parameterData.DataKind, size, baseAddress, layoutInfo.Bit, layoutInfo.Segment == SegmentKind.Nonvolatile);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return parameterData.Name;
        }
        #endregion
    }
}
