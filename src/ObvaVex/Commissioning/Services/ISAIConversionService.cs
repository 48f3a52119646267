/*
 * Keeps per-zone unit-of-measure conversion tables in static state and uses them to convert
 * numeric values and unit symbols for the selected zone. Load fills Zones from a section list, and
 * callers set ConversionZone to choose the active zone. ConvertValueFrom and ConvertValueTo look
 * up a converter by active zone and unit, then pass it to ConvertValue with a direction flag.
 * GetSymbol and GetConvertedSymbol turn a unit into text through the UoMSymbols table. Load must
 * run before ConversionZone is set to a non-null value, because the lookups dereference Zones
 * without a null check once a zone is selected.
 */
using Pribero.Compiler.DataModel;
using ObvaVex.Targeting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Commissioning.Services
{
    /// <summary>
    /// All members are static, so the loaded tables and the selected zone are shared by every
    /// caller in the process until Load or Unload replaces them.
    /// </summary>
    public static class ISAIConversionService
    {

        #region Public Properties

        /// <summary>
        /// Null means no conversion: both conversion methods return their input unchanged, and
        /// GetConvertedSymbol gives the unit's own symbol. A zone that is set but absent from Zones
        /// behaves the same way.
        /// </summary>
        public static ISAI_UoMZoneIndexT? ConversionZone { get; set; } = null;

        /// <summary>
        /// Lists the loaded zone keys sorted by their integer value. It is null while Zones is
        /// null, before the first Load. The cast of k.Value cannot meet a null key, because Load
        /// only inserts non-null keys.
        /// </summary>
        public static IEnumerable<ISAI_UoMZoneIndexT?> AvailableZones => Zones?.Keys?.OrderBy(k=>(int)k.Value);

        /// <summary>
        /// The outer key is the zone and the inner key is the unit a value is stored in. Each inner
        /// entry holds the Factor, Offset and target unit (To) for that unit in that zone. Only
        /// Load assigns it, and Unload empties it in place.
        /// </summary>
        public static Dictionary<ISAI_UoMZoneIndexT?, Dictionary<ISAI_VarUoMT, ISAI_UoMConvItem>> Zones { get; private set; }

        

        #endregion

        #region Public Methods

        /// <summary>
        /// Maps a zone to its localized display name. A null zone, Item0, or any value without a
        /// case here falls through to UOM_NO; for example, Item3 returns UOM_ImperialUK.
        /// </summary>
        public static string GetLocalizedString(ISAI_UoMZoneIndexT? zone)
        {
            if (zone != null)
            {
                switch (zone)
                {
                    case ISAI_UoMZoneIndexT.Item1:
                        return Resources.CommissioningStrings.UOM_SI;
                    case ISAI_UoMZoneIndexT.Item2:
                        return Resources.CommissioningStrings.UOM_ImperialUSA;
                    case ISAI_UoMZoneIndexT.Item3:
                        return Resources.CommissioningStrings.UOM_ImperialUK;
                    case ISAI_UoMZoneIndexT.Item4:
                        return Resources.CommissioningStrings.UOM_Canadian;
                    case ISAI_UoMZoneIndexT.Item5:
                        return Resources.CommissioningStrings.UOM_PriberoLONCard;
                    case ISAI_UoMZoneIndexT.Item6:
                        return Resources.CommissioningStrings.UOM_SIBar;
                }
            }

            return Resources.CommissioningStrings.UOM_NO;
        }
        

        /// <summary>
        /// Applies the forward formula value * Factor + Offset. The nested ternary yields null when
        /// the active zone or the unit is missing, and the input then comes back unchanged. For
        /// example, with Factor 2, Offset 10 and a stored 5, the result is 20.
        /// </summary>
        public static ValueUnion ConvertValueFrom(ValueUnion valueToConvert, DataKind dataKind, ISAI_VarUoMT? isai_uom)
        {
            if (isai_uom == null || ConversionZone == null) return valueToConvert;

            ISAI_UoMConvItem converter = Zones.TryGetValue(ConversionZone.Value, out var converters) ?
                converters.TryGetValue(isai_uom.Value, out var tempItem) ? tempItem : null
                        : null;

            if (converter != null)
            {
                return ConvertValue(valueToConvert, dataKind, converter, true);
            }
            return valueToConvert;
        }

        /// <summary>
        /// Inverse of ConvertValueFrom, using (value - Offset) / Factor with the same lookup and
        /// the same pass-through cases. With Factor 2 and Offset 10, an input of 20 becomes 5, so a
        /// From then To round trip returns the original value up to rounding.
        /// </summary>
        public static ValueUnion ConvertValueTo(ValueUnion valueToConvert, DataKind dataKind, ISAI_VarUoMT? isai_uom)
        {
            if (isai_uom == null || ConversionZone == null) return valueToConvert;

            ISAI_UoMConvItem converter = Zones.TryGetValue(ConversionZone.Value, out var converters) ?
                converters.TryGetValue(isai_uom.Value, out var tempItem) ? tempItem : null
                        : null;

            if (converter != null)
            {
                return ConvertValue(valueToConvert, dataKind, converter, false);
            }
            return valueToConvert;
        }

        /// <summary>
        /// Gives the unconverted symbol for a unit. It returns an empty string for null or for any
        /// unit with no table entry, such as keys between Item210 and Item351, which the table
        /// skips.
        /// </summary>
        public static string GetSymbol(ISAI_VarUoMT? isai_uom)
        {
            if (isai_uom == null) return string.Empty;
            if (!UoMSymbols.TryGetValue(isai_uom.Value, out var symbol)) return string.Empty;
            return symbol;
        }

        /// <summary>
        /// Gives the symbol of the unit a value is shown in after ConvertValueFrom, so labels match
        /// converted numbers.
        /// </summary>
        public static string GetConvertedSymbol(ISAI_VarUoMT? isai_uom)
        {
            if (isai_uom == null) return string.Empty;
            ISAI_VarUoMT vartouomId;
            // No active zone, or an active zone missing from Zones, means values are not
            // converted, so the unit keeps its own symbol.
            if (ConversionZone == null || !Zones.TryGetValue(ConversionZone.Value, out var converters))
            {
                vartouomId = isai_uom.Value;
            }
            else
            {
                // A unit with no converter in the zone keeps its own id. A converter whose To is
                // null falls back to Item95 and returns that entry's symbol.
                vartouomId = converters.TryGetValue(isai_uom.Value, out var item) ? item.To ?? ISAI_VarUoMT.Item95 : isai_uom.Value;
            }
            if (!UoMSymbols.TryGetValue(vartouomId, out var symbol)) return string.Empty;
            return symbol;
        }


        /// <summary>
        /// Rebuilds Zones from the section list, keying each zone by its id and each of its items
        /// by item id, with every item wrapped in an ISAI_UoMConvItem. A null anywhere in the
        /// isai_uom.zone chain gives an empty dictionary. A duplicate zone id, or a duplicate item
        /// id within one zone, makes ToDictionary throw, and so does a zone whose item list is
        /// null. ConversionZone is left as it was, so a zone selected earlier may no longer exist
        /// after a reload. The Item0 entry added at the end guarantees that zone is always
        /// selectable, with an empty converter map that passes values through.
        /// </summary>
        public static void Load(ISAI_section_list isai_section_list)
        {
            Zones = isai_section_list?.isai_uom?.zone?.ToDictionary(k => (ISAI_UoMZoneIndexT?)k.id, k => k.item.ToDictionary(i => i.id, i => new ISAI_UoMConvItem(i))) ??
                new Dictionary<ISAI_UoMZoneIndexT?, Dictionary<ISAI_VarUoMT, ISAI_UoMConvItem>>();

            //aggiunta di SI altrimenti in lettura non può utilizzare la conversione identita!
            if (!Zones.ContainsKey(ISAI_UoMZoneIndexT.Item0)) Zones.Add(ISAI_UoMZoneIndexT.Item0, new Dictionary<ISAI_VarUoMT, ISAI_UoMConvItem>());
        }

        /// <summary>
        /// Empties Zones in place rather than nulling it, so AvailableZones becomes an empty
        /// sequence instead of null. This also removes the Item0 entry until the next Load.
        /// Resetting ConversionZone makes every later conversion return its input unchanged.
        /// </summary>
        public static void Unload()
        {
            Zones?.Clear();
            ConversionZone = null;
        }

        #endregion

        /// <summary>
        /// Picks the first matching numeric kind in the order signed, unsigned, float, double. It
        /// reads the matching field of the union, computes in double and writes back the same kind.
        /// The forward flag selects the From formula when true and the To formula when false.
        /// </summary>
        private static ValueUnion ConvertValue(ValueUnion valueToConvert, DataKind dataKind, ISAI_UoMConvItem converter, bool forward)
        {
            // Callers already filter out null converters; this guard covers any other direct
            // caller.
            if (converter == null) return valueToConvert;
            if (dataKind.MatchWith(DataKind.Numeric_SignedInt))
            {
                // Promoting a 64-bit integer to double loses exactness above 2^53, so very large
                // counts may shift by a few units before conversion.
                double value = valueToConvert.LINT;
                value = forward ? (value * converter.Factor + converter.Offset) : ((value - converter.Offset) / converter.Factor);
                // Math.Round uses its default midpoint rule, rounding to even: 2.5 becomes 2 and
                // 3.5 becomes 4. Any fractional part produced by the factor is dropped from the
                // integer result.
                return new ValueUnion((long)Math.Round(value));
            }
            else if (dataKind.MatchWith(DataKind.Numeric_UnsignedInt))
            {
                // Same path as the signed branch, but it reads the ULINT field and casts the
                // rounded result back to ulong.
                double value = valueToConvert.ULINT;
                value = forward ? (value * converter.Factor + converter.Offset) : ((value - converter.Offset) / converter.Factor);
                return new ValueUnion((ulong)Math.Round(value));
            }
            else if (dataKind.MatchWith(DataKind.Numeric_Float))
            {
                // The float is widened to double for the arithmetic so intermediate steps keep
                // double precision.
                double value = valueToConvert.REAL;
                value = forward ? (value * converter.Factor + converter.Offset) : ((value - converter.Offset) / converter.Factor);
                // Narrowing back to float keeps about seven significant digits, so a From then To
                // round trip may differ in the last digits.
                return new ValueUnion((float)value);
            }
            else if (dataKind.MatchWith(DataKind.Numeric_Double))
            {
                double value = valueToConvert.LREAL;
                value = forward ? (value * converter.Factor + converter.Offset) : ((value - converter.Offset) / converter.Factor);
                // Double values keep full precision through the formula; the cast only restates
                // the type.
                return new ValueUnion((double)value);
            }
            // Kinds that match none of the four numeric families are returned untouched, whatever
            // the converter holds.
            return valueToConvert;
        }

        #region Un-Localized Resources

        /// <summary>
        /// UoM Compiler Symbols
        /// </summary>
        private static Dictionary<ISAI_VarUoMT, string> UoMSymbols { get; } = new Dictionary<ISAI_VarUoMT, string>()
        {
            {ISAI_VarUoMT.Item0, "m^2"},
            {ISAI_VarUoMT.Item1, "ft^2"},
            {ISAI_VarUoMT.Item2, "mA"},
            {ISAI_VarUoMT.Item3, "A"},
            {ISAI_VarUoMT.Item4, "Ohm"},
            {ISAI_VarUoMT.Item5, "V"},
            {ISAI_VarUoMT.Item6, "kV"},
            {ISAI_VarUoMT.Item7, "MV"},
            {ISAI_VarUoMT.Item8, "VA"},
            {ISAI_VarUoMT.Item9, "kVA"},
            {ISAI_VarUoMT.Item10, "MVA"},
            {ISAI_VarUoMT.Item11, "VAR"},
            {ISAI_VarUoMT.Item12, "kVAR"},
            {ISAI_VarUoMT.Item13, "MVAR"},
            {ISAI_VarUoMT.Item14, "°"},
            {ISAI_VarUoMT.Item15, "cos phi"},
            {ISAI_VarUoMT.Item16, "J"},
            {ISAI_VarUoMT.Item17, "kJ"},
            {ISAI_VarUoMT.Item18, "Wh"},
            {ISAI_VarUoMT.Item19, "kWh"},
            {ISAI_VarUoMT.Item20, "btu"},
            {ISAI_VarUoMT.Item21, "thm"},
            {ISAI_VarUoMT.Item22, "tonh"},
            {ISAI_VarUoMT.Item23, "J/kg dry air"},
            {ISAI_VarUoMT.Item24, "btu/lb dry air"},
            {ISAI_VarUoMT.Item25, "cph"},
            {ISAI_VarUoMT.Item26, "cpm"},
            {ISAI_VarUoMT.Item27, "Hz"},
            {ISAI_VarUoMT.Item28, "gH2O/kg"},
            {ISAI_VarUoMT.Item29, "%rh"},
            {ISAI_VarUoMT.Item30, "mm"},
            {ISAI_VarUoMT.Item31, "m"},
            {ISAI_VarUoMT.Item32, "in"},
            {ISAI_VarUoMT.Item33, "ft"},
            {ISAI_VarUoMT.Item34, "W/ft^2"},
            {ISAI_VarUoMT.Item35, "W/m^2"},
            {ISAI_VarUoMT.Item36, "lm"},
            {ISAI_VarUoMT.Item37, "lx"},
            {ISAI_VarUoMT.Item38, "fc"},
            {ISAI_VarUoMT.Item39, "kg"},
            {ISAI_VarUoMT.Item40, "lb"},
            {ISAI_VarUoMT.Item41, "ton"},
            {ISAI_VarUoMT.Item42, "kg/s"},
            {ISAI_VarUoMT.Item43, "kg/min"},
            {ISAI_VarUoMT.Item44, "kg/h"},
            {ISAI_VarUoMT.Item45, "lb/min"},
            {ISAI_VarUoMT.Item46, "lb/h"},
            {ISAI_VarUoMT.Item47, "W"},
            {ISAI_VarUoMT.Item48, "kW"},
            {ISAI_VarUoMT.Item49, "MW"},
            {ISAI_VarUoMT.Item50, "btu/h"},
            {ISAI_VarUoMT.Item51, "hp"},
            {ISAI_VarUoMT.Item52, "TR"},
            {ISAI_VarUoMT.Item53, "Pa"},
            {ISAI_VarUoMT.Item54, "kPa"},
            {ISAI_VarUoMT.Item55, "bar"},
            {ISAI_VarUoMT.Item56, "psi"},
            {ISAI_VarUoMT.Item57, "cmH2O"},
            {ISAI_VarUoMT.Item58, "inH2O"},
            {ISAI_VarUoMT.Item59, "mmHg"},
            {ISAI_VarUoMT.Item60, "cmHg"},
            {ISAI_VarUoMT.Item61, "inHg"},
            {ISAI_VarUoMT.Item62, "°C"},
            {ISAI_VarUoMT.Item63, "K"},
            {ISAI_VarUoMT.Item64, "°F"},
            {ISAI_VarUoMT.Item65, "degree days Celsius"},
            {ISAI_VarUoMT.Item66, "degree days Fahrenheit"},
            {ISAI_VarUoMT.Item67, "y"},
            {ISAI_VarUoMT.Item68, "month"},
            {ISAI_VarUoMT.Item69, "w"},
            {ISAI_VarUoMT.Item70, "d"},
            {ISAI_VarUoMT.Item71, "h"},
            {ISAI_VarUoMT.Item72, "min"},
            {ISAI_VarUoMT.Item73, "s"},
            {ISAI_VarUoMT.Item74, "m/s"},
            {ISAI_VarUoMT.Item75, "km/h"},
            {ISAI_VarUoMT.Item76, "ft/s"},
            {ISAI_VarUoMT.Item77, "ft/min"},
            {ISAI_VarUoMT.Item78, "mi/h"},
            {ISAI_VarUoMT.Item79, "ft^3"},
            {ISAI_VarUoMT.Item80, "m^3"},
            {ISAI_VarUoMT.Item81, "Imp gal"},
            {ISAI_VarUoMT.Item82, "l"},
            {ISAI_VarUoMT.Item83, "U.S. gal"},
            {ISAI_VarUoMT.Item84, "ft^3/min"},
            {ISAI_VarUoMT.Item85, "ft^3/s"},
            {ISAI_VarUoMT.Item86, "Imp gal/min"},
            {ISAI_VarUoMT.Item87, "l/s"},
            {ISAI_VarUoMT.Item88, "l/min"},
            {ISAI_VarUoMT.Item89, "U.S. gal/min"},
            {ISAI_VarUoMT.Item90, "deg"},
            {ISAI_VarUoMT.Item91, "°C/h"},
            {ISAI_VarUoMT.Item92, "°C/min"},
            {ISAI_VarUoMT.Item93, "°F/h"},
            {ISAI_VarUoMT.Item94, "°F/min"},
            {ISAI_VarUoMT.Item95, ""},
            {ISAI_VarUoMT.Item96, "ppm"},
            {ISAI_VarUoMT.Item97, "ppb"},
            {ISAI_VarUoMT.Item98, "%"},
            {ISAI_VarUoMT.Item99, "%/s"},
            {ISAI_VarUoMT.Item100, "pm"},
            {ISAI_VarUoMT.Item101, "ps"},
            {ISAI_VarUoMT.Item102, "psiF"},
            {ISAI_VarUoMT.Item103, "rad"},
            {ISAI_VarUoMT.Item104, "rpm"},
            {ISAI_VarUoMT.Item105, "Currency1"},
            {ISAI_VarUoMT.Item106, "Currency2"},
            {ISAI_VarUoMT.Item107, "Currency3"},
            {ISAI_VarUoMT.Item108, "Currency4"},
            {ISAI_VarUoMT.Item109, "Currency5"},
            {ISAI_VarUoMT.Item110, "Currency6"},
            {ISAI_VarUoMT.Item111, "Currency7"},
            {ISAI_VarUoMT.Item112, "Currency8"},
            {ISAI_VarUoMT.Item113, "Currency9"},
            {ISAI_VarUoMT.Item114, "Currency10"},
            {ISAI_VarUoMT.Item115, "in^2"},
            {ISAI_VarUoMT.Item116, "cm^2"},
            {ISAI_VarUoMT.Item117, "btupp"},
            {ISAI_VarUoMT.Item118, "cm"},
            {ISAI_VarUoMT.Item119, "lb/s"},
            {ISAI_VarUoMT.Item120, "°F"},
            {ISAI_VarUoMT.Item121, "K"},
            {ISAI_VarUoMT.Item122, "kOhm"},
            {ISAI_VarUoMT.Item123, "MOhm"},
            {ISAI_VarUoMT.Item124, "mV"},
            {ISAI_VarUoMT.Item125, "KJ/kg"},
            {ISAI_VarUoMT.Item126, "MJ"},
            {ISAI_VarUoMT.Item127, "J/K"},
            {ISAI_VarUoMT.Item128, "J/kgK"},
            {ISAI_VarUoMT.Item129, "kHz"},
            {ISAI_VarUoMT.Item130, "MHz"},
            {ISAI_VarUoMT.Item131, "ph"},
            {ISAI_VarUoMT.Item132, "mW"},
            {ISAI_VarUoMT.Item133, "hPa"},
            {ISAI_VarUoMT.Item134, "mbar"},
            {ISAI_VarUoMT.Item135, "m^3/h"},
            {ISAI_VarUoMT.Item136, "l/h"},
            {ISAI_VarUoMT.Item137, "kWh/m^2"},
            {ISAI_VarUoMT.Item138, "kWh/ft^2"},
            {ISAI_VarUoMT.Item139, "MJ/m^2"},
            {ISAI_VarUoMT.Item140, "MJ/ft^2"},
            {ISAI_VarUoMT.Item141, "W/m^2K"},
            {ISAI_VarUoMT.Item142, "ft^3/s"},
            {ISAI_VarUoMT.Item143, "% obscuration per foot"},
            {ISAI_VarUoMT.Item144, "% obscuration per meter"},
            {ISAI_VarUoMT.Item145, "mOhms"},
            {ISAI_VarUoMT.Item146, "MWh"},
            {ISAI_VarUoMT.Item147, "kbtu"},
            {ISAI_VarUoMT.Item148, "Mbtu"},
            {ISAI_VarUoMT.Item149, "kJ/kg dry air"},
            {ISAI_VarUoMT.Item150, "MJ/kg dry air"},
            {ISAI_VarUoMT.Item151, "kJ/K"},
            {ISAI_VarUoMT.Item152, "MJ/K"},
            {ISAI_VarUoMT.Item153, "N"},
            {ISAI_VarUoMT.Item154, "g/s"},
            {ISAI_VarUoMT.Item155, "g/min"},
            {ISAI_VarUoMT.Item156, "ton/h"},
            {ISAI_VarUoMT.Item157, "kbtu/h"},
            {ISAI_VarUoMT.Item158, "cs"},
            {ISAI_VarUoMT.Item159, "ms"},
            {ISAI_VarUoMT.Item160, "N m"},
            {ISAI_VarUoMT.Item161, "mm/s"},
            {ISAI_VarUoMT.Item162, "mm/min"},
            {ISAI_VarUoMT.Item163, "m/min"},
            {ISAI_VarUoMT.Item164, "m/h"},
            {ISAI_VarUoMT.Item165, "m^3/min"},
            {ISAI_VarUoMT.Item166, "m/s^2"},
            {ISAI_VarUoMT.Item167, "A/m"},
            {ISAI_VarUoMT.Item168, "Am^2"},
            {ISAI_VarUoMT.Item169, "A/m^2"},
            {ISAI_VarUoMT.Item170, "F"},
            {ISAI_VarUoMT.Item171, "H"},
            {ISAI_VarUoMT.Item172, "Ohm/m"},
            {ISAI_VarUoMT.Item173, "S"},
            {ISAI_VarUoMT.Item174, "S/m"},
            {ISAI_VarUoMT.Item175, "T"},
            {ISAI_VarUoMT.Item176, "V/K"},
            {ISAI_VarUoMT.Item177, "V/m"},
            {ISAI_VarUoMT.Item178, "Wb"},
            {ISAI_VarUoMT.Item179, "cd"},
            {ISAI_VarUoMT.Item180, "cd/m^2"},
            {ISAI_VarUoMT.Item181, "K/h"},
            {ISAI_VarUoMT.Item182, "K/min"},
            {ISAI_VarUoMT.Item183, "J/s"},
            {ISAI_VarUoMT.Item184, "rad/s"},
            {ISAI_VarUoMT.Item185, "N/m^2"},
            {ISAI_VarUoMT.Item186, "kg/m^3"},
            {ISAI_VarUoMT.Item187, "N/s"},
            {ISAI_VarUoMT.Item188, "N/m"},
            {ISAI_VarUoMT.Item189, "W/m/k"},
            {ISAI_VarUoMT.Item190, "uS"},
            {ISAI_VarUoMT.Item191, "ft^3/h"},
            {ISAI_VarUoMT.Item192, "U.S. gal/h"},
            {ISAI_VarUoMT.Item193, "km"},
            {ISAI_VarUoMT.Item194, "um"},
            {ISAI_VarUoMT.Item195, "g"},
            {ISAI_VarUoMT.Item196, "mg"},
            {ISAI_VarUoMT.Item197, "ml"},
            {ISAI_VarUoMT.Item198, "ml/s"},
            {ISAI_VarUoMT.Item199, "dB"},
            {ISAI_VarUoMT.Item200, "dBmV"},
            {ISAI_VarUoMT.Item201, "dBV"},
            {ISAI_VarUoMT.Item202, "mS"},
            {ISAI_VarUoMT.Item203, "WhR"},
            {ISAI_VarUoMT.Item204, "kWhR"},
            {ISAI_VarUoMT.Item205, "MWhR"},
            {ISAI_VarUoMT.Item206, "mmH2O"},
            {ISAI_VarUoMT.Item207, "pm"},
            {ISAI_VarUoMT.Item208, "g/g"},
            {ISAI_VarUoMT.Item209, "kg/kg"},
            {ISAI_VarUoMT.Item210, "g/kg"},
            {ISAI_VarUoMT.Item351, "lbf"},
            {ISAI_VarUoMT.Item352, "mi"},
            {ISAI_VarUoMT.Item353, "lbf ft"},
            {ISAI_VarUoMT.Item354, "kJ/Kg"},
            {ISAI_VarUoMT.Item355, "BTU/Lb"},
            {ISAI_VarUoMT.Item356, "US gps"},
            {ISAI_VarUoMT.Item357, "Pa"},
            {ISAI_VarUoMT.Item358, "inH2O"},
            {ISAI_VarUoMT.Item359, "kW"},
            {ISAI_VarUoMT.Item360, "W"},
            {ISAI_VarUoMT.Item361, "BTUH"},
            {ISAI_VarUoMT.Item362, "W"},
            {ISAI_VarUoMT.Item363, "m3h"},
            {ISAI_VarUoMT.Item364, "CFM"},
            {ISAI_VarUoMT.Item365, "rps"},
            {ISAI_VarUoMT.Item366, "Hz/s"},
            {ISAI_VarUoMT.Item367, "mH"},
            {ISAI_VarUoMT.Item368, "steps"},
            {ISAI_VarUoMT.Item369, "cps"},
            {ISAI_VarUoMT.Item370, "°C"},
            {ISAI_VarUoMT.Item371, "lb/ft^3"}
        };

        #endregion
    }
}
