using Pribero.Compiler.DataModel;

namespace ObvaVex.Commissioning.Services
{
    /// <summary>Conversion of one ISAI unit of measure inside a conversion zone</summary>
    public class ISAI_UoMConvItem
    {
        /// <summary>Creates the conversion from an item of an isai_uom zone</summary>
        /// <param name="item">Zone item</param>
        public ISAI_UoMConvItem(ISAI_UoMZoneItemT item)
        {
            Factor = item.factor;
            Offset = item.offset;
            To = item.toSpecified ? item.to : (ISAI_VarUoMT?)null;
        }

        /// <summary>Gets the Factor: converted = value * Factor + Offset</summary>
        public double Factor { get; }

        /// <summary>Gets the Offset: converted = value * Factor + Offset</summary>
        public double Offset { get; }

        /// <summary>Gets the unit of measure of the converted value, null when the item gives none</summary>
        public ISAI_VarUoMT? To { get; }
    }
}
