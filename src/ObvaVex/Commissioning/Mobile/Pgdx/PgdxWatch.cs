/*
 * Adapts one parameter to the HTTP manager. The watch owns an HttpSection named after the
 * parameter, which is the name PgdxManager matches against tag names in the device's reply.
 * TryParse turns the loosely typed value from the deserialized JSON into a ValueUnion, choosing
 * the field to fill by the parameter's DataKind. The Write overloads pass a new section carrying
 * the value to the manager's AddWriteSection rather than sending anything themselves. So a true
 * result from Write means only that the section was handed over, not that the device accepted it.
 */
using ObvaVex.Commissioning.Mobile.Http;
using ObvaVex.Targeting;
using System;

namespace ObvaVex.Commissioning.Mobile.Pgdx
{

    public class PgdxWatch : BaseHttpWatch
    {

        #region Constructors

        public PgdxWatch(BaseHttpManager baseHttpManager, ParameterInfo parameterInfo)
            : base(baseHttpManager, parameterInfo)
        {
            // The section name must equal the device tag name exactly, or reads leave the value
            // null.
            HttpSection = new HttpSection(parameterInfo.Name);
            HttpSection.PropertyChanged += HttpSection_PropertyChanged;
        }
        #endregion

        #region Methods

        /// <summary>
        /// A null value counts as success with a null result. Each numeric kind is parsed from
        /// val.ToString() in the current culture. An out-of-range text fails: "300" for INT8
        /// returns false. A DataKind not listed in the switch leaves data at its default value and
        /// still returns true.
        /// </summary>
        public override bool TryParse(object val, out ValueUnion? result)
        {
            result = null;
            if (val == null)
            {
                return true;
            }

            var data = new ValueUnion();
            try
            {
                switch (DataKind)
                {
                    case DataKind.INT8: // SINT
                        if (!sbyte.TryParse(val?.ToString(), out data.SINT))
                        {
                            return false;
                        }
                        break;
                    case DataKind.INT16: // INT
                        if (!short.TryParse(val?.ToString(), out data.INT))
                        {
                            return false;
                        }
                        break;
                    case DataKind.INT32: // DINT
                        if (!int.TryParse(val?.ToString(), out data.DINT))
                        {
                            return false;
                        }
                        break;
                    case DataKind.INT64: // LINT
                        if (!long.TryParse(val?.ToString(), out data.LINT))
                        {
                            return false;
                        }
                        break;
                    case DataKind.UINT8: // USINT
                        if (!byte.TryParse(val?.ToString(), out data.USINT))
                        {
                            return false;
                        }
                        break;
                    // BYTE8 shares the USINT field with UINT8, so both parse and write as an
                    // unsigned byte.
                    case DataKind.BYTE8: // BYTE
                        if (!byte.TryParse(val?.ToString(), out data.USINT))
                        {
                            return false;
                        }
                        break;
                    case DataKind.UINT16: // UINT
                        if (!ushort.TryParse(val?.ToString(), out data.UINT))
                        {
                            return false;
                        }
                        break;
                    case DataKind.UINT32: // UDINT
                        if (!uint.TryParse(val?.ToString(), out data.UDINT))
                        {
                            return false;
                        }
                        break;
                    case DataKind.UINT64: // ULINT
                        if (!ulong.TryParse(val?.ToString(), out data.ULINT))
                        {
                            return false;
                        }
                        break;
                    // The float and double parses use the current culture, so "1.5" can fail where
                    // the decimal separator is a comma.
                    case DataKind.FLOAT32: // REAL
                        if (!float.TryParse(val?.ToString(), out data.REAL))
                        {
                            return false;
                        }
                        break;
                    case DataKind.FLOAT64: // LREAL
                        if (!double.TryParse(val?.ToString(), out data.LREAL))
                        {
                            return false;
                        }
                        break;
                    case DataKind.STRING: // STRING
                        // The cast throws when val is not a string, for example a boxed number.
                        // The catch below turns that into false.
                        data.STRING = (string)val;
                        break;
                }
            }
            catch (Exception)
            {
                return false;
            }

            result = data;
            return true;
        }

        /// <summary>
        /// Always returns true: the write outcome is decided later, when the manager sends the
        /// section.
        /// </summary>
        public override bool Write(object val)
        {
            baseHttpManager.AddWriteSection(new HttpSection(parameterInfo.Name) { Value = val });
            return true;
        }

        /// <summary>
        /// Boxes the union field that matches DataKind and routes it through Write(object). Unlike
        /// TryParse, an unlisted DataKind returns false here.
        /// </summary>
        public override bool Write(ValueUnion val)
        {

            switch (DataKind)
            {
                case DataKind.INT8: // SINT
                    return Write((object)val.SINT);
                case DataKind.INT16: // INT
                    return Write((object)val.INT);
                case DataKind.INT32: // DINT
                    return Write((object)val.DINT);
                case DataKind.INT64: // LINT
                    return Write((object)val.LINT);
                case DataKind.UINT8: // USINT
                    return Write((object)val.USINT);
                case DataKind.BYTE8: // BYTE
                    return Write((object)val.USINT);
                case DataKind.UINT16: // UINT
                    return Write((object)val.UINT);
                case DataKind.UINT32: // UDINT
                    return Write((object)val.UDINT);
                case DataKind.UINT64: // ULINT
                    return Write((object)val.ULINT);
                case DataKind.FLOAT32: // REAL
                    return Write((object)val.REAL);
                case DataKind.FLOAT64: // LREAL
                    return Write((object)val.LREAL);
                case DataKind.STRING: // STRING
                    return Write((object)val.STRING);
            }
            return false;
        }

        #endregion

    }

}
