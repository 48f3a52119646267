/*
 * Helpers for cpCO (ISAI) products: maps the ISAI variable types to the commissioning data kinds.
 */
using ObvaVex.Targeting;
using Pribero.Compiler.DataModel;

namespace ObvaVex.Commissioning.Mobile.Cpco
{
    /// <summary>
    /// cpCO helpers
    /// </summary>
    public static class CpcoUtils
    {
        /// <summary>
        /// Gets the data kind of an ISAI variable type
        /// </summary>
        public static DataKind GetVarType(ISAI_VarTypeT type)
        {
            switch (type)
            {
                case ISAI_VarTypeT.Bool: return DataKind.BOOL;
                case ISAI_VarTypeT.SInt: return DataKind.SINT;
                case ISAI_VarTypeT.Int: return DataKind.INT;
                case ISAI_VarTypeT.DInt: return DataKind.DINT;
                case ISAI_VarTypeT.LInt: return DataKind.LINT;
                case ISAI_VarTypeT.USInt: return DataKind.USINT;
                case ISAI_VarTypeT.UInt: return DataKind.UINT;
                case ISAI_VarTypeT.UDInt: return DataKind.UDINT;
                case ISAI_VarTypeT.ULInt: return DataKind.ULINT;
                case ISAI_VarTypeT.Byte: return DataKind.BYTE;
                case ISAI_VarTypeT.Word: return DataKind.WORD;
                case ISAI_VarTypeT.DWord: return DataKind.DWORD;
                case ISAI_VarTypeT.LWord: return DataKind.LWORD;
                case ISAI_VarTypeT.Real: return DataKind.REAL;
                case ISAI_VarTypeT.LReal: return DataKind.LREAL;
                case ISAI_VarTypeT.Time: return DataKind.TIME;
                case ISAI_VarTypeT.Date: return DataKind.DATE;
                case ISAI_VarTypeT.TimeOfDay: return DataKind.TOD;
                case ISAI_VarTypeT.DateAndTime: return DataKind.DT;
                case ISAI_VarTypeT.String: return DataKind.STRING;
                case ISAI_VarTypeT.WString: return DataKind.WSTRING;
                default: return DataKind.NONE;
            }
        }
    }
}
