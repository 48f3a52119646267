/*
 * Writes parameters mapped to Modbus as a headerless CSV file, one row per layout entry whose name
 * matches a known parameter. Export does the whole pass. For each layout entry it looks up the
 * parameter, turns the layout's integer kind into a ModbusKind, and builds a row through the Get*
 * helpers, which turn kind, offset, data kind and dimension into text columns. The node number
 * given at construction fills the first column and prefixes every variable name. ExportedPars
 * holds the row count of the last Export.
 */
using CsvHelper.Configuration;
using ObvaVex.Data.Enums;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObvaVex.Commissioning.BusinessModels
{
    public class CTouchExporter
    {
        private const int DefaultNode = 1;

        /// <summary>
        /// Written as text into the first column and used as the prefix of each variable name, so
        /// one exporter instance describes a single node.
        /// </summary>
        private int node;
        /// <summary>
        /// Searched by name once per layout entry, so a lazily built sequence is enumerated again
        /// for every entry.
        /// </summary>
        private IEnumerable<Parameter> parameters;

        /// <summary>
        /// Zero until Export runs. After that it is the number of rows built, which is also zero
        /// when nothing matched and no file was written.
        /// </summary>
        private int exportedPars;
        public int ExportedPars { get { return exportedPars; } }

        /// <summary>
        /// Copied into the CSV configuration at each Export, so a change affects only later
        /// exports; the default is UTF-16.
        /// </summary>
        public Encoding StringEncoding { get; set; } = Encoding.Unicode;

        public CTouchExporter(IEnumerable<Parameter> parameters, int node = DefaultNode)
        {
            this.parameters = parameters;
            this.node = node;
        }

        public void Export(ParameterLayoutInfo[] layoutPars, string filename)
        {
            CsvConfiguration c = CsvUtils.GetDefaultConfiguration();
            c.HasHeaderRecord = false;
            // Only null or whitespace fields are quoted, so columns left empty by an unknown kind
            // or data kind come out as quoted empty fields; GetDescription adds its own quotes.
            c.ShouldQuote = args => string.IsNullOrWhiteSpace(args.Field);
            c.Encoding = StringEncoding;

            List<object> records = new List<object>();
            foreach (var layoutPar in layoutPars)
            {
                // Matching is exact and case-sensitive. With duplicate parameter names the first
                // one wins, and a layout entry with no matching parameter produces no row.
                Parameter par = parameters.FirstOrDefault(p => p.Name == layoutPar.Name);
                if (par == null)
                {
                    continue;
                }
                // Null when the layout's integer is not a defined ModbusKind value, which leaves
                // memory type and address empty.
                ModbusKind? kind = GetKind(layoutPar.Kind);

                // The property order of the anonymous type fixes the column order, since no header
                // row is written.
                records.Add(new
                {
                    NODO = node.ToString(),
                    NOMBRE_VARIABLE = GetName(par.Name),
                    TIPO_DE_MEMORIA = GetMemoryType(kind),
                    DIRECCION_DE_REFERENCIA = GetAddress(layoutPar.Offset, kind),
                    FORMATO_VARIABLE = GetDataFormat(par.DataKind, layoutPar.Dimension),
                    DESCRIPCION = GetDescription(par.Description)
                });
            }
            // With no rows CsvUtils is not called, so this call writes no file.
            if (records.Count > 0)
            {
                CsvUtils.ToCsv(records, filename, c);
            }
            exportedPars = records.Count;
        }

        /// <summary>
        /// For node 1 and name Temp this yields 1_Temp.
        /// </summary>
        private string GetName(string acronym)
            => $"{ node }_{ acronym }";

        private string GetMemoryType(ModbusKind? modbusKind)
        {
            if (modbusKind.HasValue)
            {
                switch (modbusKind.Value)
                {
                    case ModbusKind.Coil: return "OUTP";
                    case ModbusKind.HoldingRegister: return "HREG";
                    case ModbusKind.InputRegister: return "IREG";
                    case ModbusKind.DiscreteInput: return "INP";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Coils use the raw offset, while the other kinds add a base: offset 5 gives 5 as a coil,
        /// 400005 as a holding register, 300005 as an input register and 100005 as a discrete
        /// input.
        /// </summary>
        private string GetAddress(uint offset, ModbusKind? modbusKind)
        {
            if (modbusKind.HasValue)
            {
                switch (modbusKind.Value)
                {
                    case ModbusKind.Coil: return offset.ToString();
                    case ModbusKind.HoldingRegister: return (offset + 400_000).ToString();
                    case ModbusKind.InputRegister: return (offset + 300_000).ToString();
                    case ModbusKind.DiscreteInput: return (offset + 100_000).ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Chooses the base type text from the data kind and, for multi-width kinds, from the
        /// dimension, then appends the suffix from GetSwap. Kinds not listed give an empty base but
        /// can still get a suffix.
        /// </summary>
        private string GetDataFormat(DataKind dataKind, int dimension)
        {
            string dataFormat = string.Empty;
            switch (dataKind)
            {
                case DataKind.Bool:
                    dataFormat = "boolean";
                    break;
                case DataKind.Byte:
                case DataKind.SInt:
                case DataKind.Char:
                    dataFormat = "byte";
                    break;
                case DataKind.Word:
                case DataKind.DWord:
                case DataKind.LWord:
                case DataKind.Int:
                case DataKind.DInt:
                case DataKind.LInt:
                case DataKind.WChar:
                case DataKind.Time:
                case DataKind.LTime:
                case DataKind.Date:
                case DataKind.LDate:
                case DataKind.TimeOfDay:
                case DataKind.LTimeOfDay:
                case DataKind.DateAndTime:
                case DataKind.LDateAndTime:
                    dataFormat = HandleAnyKindIntegerType(dimension);
                    break;
                // Always unsignedByte, whatever the dimension.
                case DataKind.USInt:
                    dataFormat = "unsignedByte";
                    break;
                case DataKind.UInt:
                case DataKind.UDInt:
                case DataKind.ULInt:
                    dataFormat = HandleAnyKindUnsignedIntType(dimension);
                    break;
                case DataKind.Real:
                case DataKind.LReal:
                    dataFormat = HandleAnyKindRealType(dimension);
                    break;
                case DataKind.String:
                    // Here the dimension is the length, so 10 gives string[10].
                    dataFormat = $"string[{dimension}]";
                    break;
                default:
                    dataFormat = string.Empty;
                    break;
            }

            string swap = GetSwap(dataKind, dimension);

            return dataFormat + swap;
        }

        /// <summary>
        /// Dimension 1 gives unsignedShort and 2 gives unsignedInt; every other value, including 0
        /// or 3, gives uint64.
        /// </summary>
        private string HandleAnyKindUnsignedIntType(int dimension)
        {
            string dataFormat = string.Empty;
            if (dimension == 1)
            {
                dataFormat = "unsignedShort";
            }
            else if (dimension == 2)
            {
                dataFormat = "unsignedInt";
            }
            else
            {
                dataFormat = "uint64";
            }

            return dataFormat;
        }

        /// <summary>
        /// Only dimensions 1, 2 and 4 are mapped; any other dimension returns an empty string.
        /// </summary>
        private string HandleAnyKindRealType(int dimension)
        {
            string dataFormat = string.Empty;
            if (dimension == 1)
            {
                dataFormat = "short";
            }
            else if (dimension == 2)
            {
                dataFormat = "float";
            }
            else if (dimension == 4)
            {
                dataFormat = "double";
            }

            return dataFormat;
        }

        /// <summary>
        /// Dimension 1 gives short and 2 gives int; anything else gives int64.
        /// </summary>
        private string HandleAnyKindIntegerType(int dimension)
        {
            string dataFormat = string.Empty;
            if (dimension == 1)
            {
                dataFormat = "short";
            }
            else if (dimension == 2)
            {
                dataFormat = "int";
            }
            else
            {
                dataFormat = "int64";
            }

            return dataFormat;
        }

        /// <summary>
        /// The suffix depends only on the data kind's group and the dimension. A Real32Group kind
        /// gets (swap4;swap2) at dimension 2. A Real64Group kind gets (swap4;swap2) at 2 and
        /// (swap8;swap2) at 4. Every other case gets nothing, so a Real64Group value formatted as
        /// double with dimension 4 reads double(swap8;swap2).
        /// </summary>
        private string GetSwap(DataKind dataKind, int dimension)
        {
            string swap = string.Empty;


            if(dataKind.MatchWith(DataKind.Real32Group))
            {
                if (dimension == 2)
                {
                    swap = "(swap4;swap2)";
                }
            }
            else if(dataKind.MatchWith(DataKind.Real64Group))
            {
                if (dimension == 2)
                {
                    swap = "(swap4;swap2)";
                }
                else if(dimension == 4)
                {
                    swap = "(swap8;swap2)";
                }
            }

            return swap;
        }

        /// <summary>
        /// Strips surrounding double quotes, turns commas into semicolons and wraps the result in
        /// quotes, so the quoted text Temp, max becomes the quoted text Temp; max. Null gives a
        /// pair of quotes with nothing between them.
        /// </summary>
        private string GetDescription(string description)
        {
            if (description != null)
            {
                description = description.Trim('"').Replace(',', ';');
            }
            return $"{ '"' }{ description }{ '"' }";
        }

        /// <summary>
        /// Enum.IsDefined checks the exact numeric value, so an integer outside the declared
        /// members gives null instead of being cast.
        /// </summary>
        private ModbusKind? GetKind(int kind)
        {
            if (System.Enum.IsDefined(typeof(ModbusKind), kind))
            {
                return (ModbusKind)kind;
            }
            return null;
        }
    }
}
