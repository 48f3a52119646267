/*
 * Converts typed controller values to display text and back through a family of formatter objects,
 * each covering one display style. The base class declares one ToString and one TryParse overload
 * per CLR type. Each of them answers with the NotSupported text, so a subclass overrides only the
 * types its style handles, and every other call returns a message rather than throwing. Static
 * arrays group the shared singleton formatters by data kind. GetFormatters maps a DataKind to one
 * of these arrays and GetDefaultFormatter takes its first entry, so the order inside each array
 * sets both the menu order and the default style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Represents a class to format and parse a value.
    /// </summary>
    public abstract class DataTypeFormatter
    {
        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public virtual string Description => String.Empty;

        #region ToString()

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(bool value)
        {
            // ToString has no separate error channel: an overload that a subclass leaves alone
            // returns the NotSupported text in place of a formatted value. For example,
            // DataTypeFormatterDecimal derives from DataTypeFormatterInteger, which overrides no
            // real overload, so a float passed to it lands in the float overload below and yields
            // that text.
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(SByte value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(Byte value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(Int16 value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(UInt16 value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(Int32 value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(UInt32 value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(Int64 value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(UInt64 value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(float value)
        {
            // DataTypeFormatterReal overrides this and the double overload with its numeric format
            // string. The integer-base formatters, such as Hexadecimal, keep these defaults.
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(double value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(String value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(Char value)
        {
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(Byte[] value)
        {
            // DataTypeFormatterDump overrides this to print each byte as two hexadecimal digits
            // followed by a space.
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(DateTime value)
        {
            // DataTypeFormatterInteger overrides this by turning the date into a number with
            // DateAndTime.ToSeconds, which is how the date kinds can also be shown in decimal,
            // hexadecimal and binary.
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public virtual string ToString(Duration value)
        {
            // DataTypeFormatterInteger overrides this with the number from TotalMilliseconds,
            // which backs the numeric entries in the time list.
            return TargetingStrings.NotSupported;
        }
        #endregion

        #region TryParse()

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="bool"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out bool result)
        {
            // Every TryParse overload assigns its out value even on failure, because C# requires
            // it, but only a null return signals success. Callers must test the returned message
            // rather than the result, as DataTypeFormatterInteger does with String.IsNullOrEmpty
            // when it chains one parse into another. Here false is the neutral value left behind.
            result = false;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="SByte"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out SByte result)
        {
            // Integer results default to 0. DataTypeFormatterInteger parses these overloads in its
            // ValueBase, while DataTypeFormatterReal reads them through double.Parse and a cast.
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Byte"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out Byte result)
        {
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Int16"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out Int16 result)
        {
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="UInt16"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out UInt16 result)
        {
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Int32"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out Int32 result)
        {
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="UInt32"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out UInt32 result)
        {
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Int64"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out Int64 result)
        {
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="UInt64"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out UInt64 result)
        {
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="float"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out float result)
        {
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="double"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out double result)
        {
            result = 0;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Char"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out Char result)
        {
            // The char result defaults to the NUL character.
            result = '\x00';
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Byte[]"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out Byte[] result)
        {
            // The byte-array result defaults to an empty array here, whereas DataTypeFormatterDump
            // sets it to null when its parse fails, so a caller can't assume a non-null array
            // after an error.
            result = new Byte[0];
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="DateTime"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out DateTime result)
        {
            // DateAndTime.MinValue is also the starting value DataTypeFormatterInteger uses before
            // its own date parse.
            result = DateAndTime.MinValue;
            return TargetingStrings.NotSupported;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Duration"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public virtual string TryParse(string text, out Duration result)
        {
            // The parameterless Duration constructor gives the neutral result.
            result = new Duration();
            return TargetingStrings.NotSupported;
        }
        #endregion

        /// <summary>
        /// None formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] NoneFormatters = new DataTypeFormatter[0];

        /// <summary>
        /// Boolean formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] BoolFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterBoolean.Instance,
            DataTypeFormatterDecimal.Instance
        };

        /// <summary>
        /// Bytes formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] BytesFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterHexadecimal.Instance,
            DataTypeFormatterDecimal.Instance,
            DataTypeFormatterBinary.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// Integer formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] IntegerFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterDecimal.Instance,
            DataTypeFormatterHexadecimal.Instance,
            DataTypeFormatterBinary.Instance,
            DataTypeFormatterRealExp.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// Real formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] RealFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterRealD.Instance,
            DataTypeFormatterReal1.Instance,
            DataTypeFormatterReal3.Instance,
            DataTypeFormatterReal6.Instance,
            DataTypeFormatterRealExp.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// Char formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] CharFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterChar.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// WChar formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] WideCharFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterWideChar.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// String formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] StringFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterString.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// WString formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] WStringFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterWString.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// Time formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] TimeFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterTime.Instance,
            DataTypeFormatterDecimal.Instance,
            DataTypeFormatterHexadecimal.Instance,
            DataTypeFormatterBinary.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// Date formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] DateFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterDate.Instance,
            DataTypeFormatterDecimal.Instance,
            DataTypeFormatterHexadecimal.Instance,
            DataTypeFormatterBinary.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// DateAndTime formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] DateAndTimeFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterDateAndTime.Instance,
            DataTypeFormatterDecimal.Instance,
            DataTypeFormatterHexadecimal.Instance,
            DataTypeFormatterBinary.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// TimeOfDay formatters.
        /// </summary>
        public static readonly DataTypeFormatter[] TimeOfDayFormatters = new DataTypeFormatter[]
        {
            DataTypeFormatterTimeOfDay.Instance,
            DataTypeFormatterDecimal.Instance,
            DataTypeFormatterHexadecimal.Instance,
            DataTypeFormatterBinary.Instance,
            DataTypeFormatterDump.Instance
        };

        /// <summary>
        /// Gets the default formatter for the specified <see cref="DataKind"/>.
        /// </summary>
        /// <param name="dataKind">Data kind.</param>
        /// <returns>Default formatter, <c>null</c> if not found.</returns>
        public static DataTypeFormatter GetDefaultFormatter(DataKind dataKind)
        {
            // Takes the first entry of the array GetFormatters picks, so moving an entry within an
            // array changes the default. For DataKind.REAL that is DataTypeFormatterRealD, for
            // DataKind.BYTE it is DataTypeFormatterHexadecimal, and for DataKind.INT it is
            // DataTypeFormatterDecimal. A kind that falls to the default case gets the empty
            // NoneFormatters array, and FirstOrDefault then returns null.
            return GetFormatters(dataKind).FirstOrDefault();
        }

        /// <summary>
        /// Gets the list of <see cref="DataTypeFormatter"/> for the specified <see cref="DataKind"/>.
        /// </summary>
        /// <param name="dataKind">Data kind.</param>
        /// <returns>List of formatters.</returns>
        public static IList<DataTypeFormatter> GetFormatters(DataKind dataKind)
        {
            // The static arrays are handed out as they are, so every caller shares the same
            // instance. The readonly fields protect only the array references. Writing an element
            // through the IList indexer would change the list for all later callers, while Add or
            // Remove throw because arrays have a fixed size.
            IList<DataTypeFormatter> formatters;
            switch (dataKind)
            {
            // BOOL shows in the Boolean style by default. The Decimal entry prints 1 or 0, and its
            // inherited TryParse accepts TRUE, FALSE, 0 or 1.
            case DataKind.BOOL:
                formatters = BoolFormatters;
                break;

            // The bit-string kinds of every width share one list, with Hexadecimal first. The
            // digit count follows the overload the value arrives in, so a UInt16 of 255 prints as
            // 16#00FF and a UInt32 of 255 as 16#000000FF.
            case DataKind.BYTE:
            case DataKind.WORD:
            case DataKind.DWORD:
            case DataKind.LWORD:
                formatters = BytesFormatters;
                break;

            // Signed and unsigned integers of all widths share IntegerFormatters, with Decimal as
            // the default. DataTypeFormatterRealExp is in this list because DataTypeFormatterReal
            // also formats the integer types with the format string e, which turns 1234 into
            // 1.234000e+003.
            case DataKind.SINT:
            case DataKind.INT:
            case DataKind.DINT:
            case DataKind.LINT:
            case DataKind.USINT:
            case DataKind.UINT:
            case DataKind.UDINT:
            case DataKind.ULINT:
                formatters = IntegerFormatters;
                break;

            // REAL and LREAL default to DataTypeFormatterRealD, which shows up to ten decimals.
            // The float or double overload the value arrives in is what separates the two kinds.
            case DataKind.REAL:
            case DataKind.LREAL:
                formatters = RealFormatters;
                break;

            // CHAR and WCHAR each get their own character formatter, with the byte dump as the
            // only alternative.
            case DataKind.CHAR:
                formatters = CharFormatters;
                break;

            case DataKind.WCHAR:
                formatters = WideCharFormatters;
                break;

            // STRING and WSTRING follow the same pattern, each with its own string formatter and
            // the dump.
            case DataKind.STRING:
                formatters = StringFormatters;
                break;

            case DataKind.WSTRING:
                formatters = WStringFormatters;
                break;

            // The time kinds put their dedicated formatter first. The numeric entries after it
            // print the value through the Duration overload of DataTypeFormatterInteger.
            case DataKind.TIME:
            case DataKind.LTIME:
                formatters = TimeFormatters;
                break;

            // The date, date-and-time and time-of-day kinds below each put their dedicated
            // formatter first and offer the same four numeric and dump alternatives as the time
            // kinds.
            case DataKind.DATE:
            case DataKind.LDATE:
                formatters = DateFormatters;
                break;

            case DataKind.DT:
            case DataKind.LDT:
                formatters = DateAndTimeFormatters;
                break;

            case DataKind.TOD:
            case DataKind.LTOD:
                formatters = TimeOfDayFormatters;
                break;

            // Any kind not listed above receives the empty array, so GetFormatters never returns
            // null.
            default:
                formatters = NoneFormatters;
                break;
            }
            return formatters;
        }
    }
}
