/*
 * Translates values between a ValueUnion and the byte layouts of the DataKind types, and between
 * ValueUnion and text. ConvertBytes decodes a raw buffer and ConvertValue encodes one. The
 * FormatValue overloads build on these two to render text through a DataTypeFormatter.
 * TryConvertValue chains TryParseValue, ValidateValue and ConvertValue to turn user text into
 * bytes ready to write. Multi-byte numbers go through BitConverter, so they follow the machine's
 * byte order. Strings carry a small header holding the character count, then the characters and a
 * zero terminator; a dump formatter sees these bytes without the header.
 */
using ObvaVex.Targeting.Resources;
using System;
using System.Collections.Concurrent;
using System.Text;

namespace ObvaVex.Targeting
{
  public static class DataTypeConverter
  {
    #region " Constants "

    /// <summary>
    /// Single-byte STRING layout: two header bytes with the character count in the second one
    /// (index 1), then one byte per character. The first header byte stays zero from array
    /// allocation.
    /// </summary>
    public const int STRING_HEADER_SIZE = 2;
    public const int STRING_HEADER_SLOT = 1;
    public const int STRING_CHAR_SIZE = 1;
    public const int STRING_DEFAULT_CAPACITY = 80;

    /// <summary>
    /// WSTRING layout: four header bytes with a 16-bit character count written at index 2, then two
    /// UTF-16 bytes per character.
    /// </summary>
    public const int WSTRING_HEADER_SIZE = 4;
    public const int WSTRING_HEADER_SLOT = 2;
    public const int WSTRING_CHAR_SIZE = 2;
    public const int WSTRING_DEFAULT_CAPACITY = 80;

    #endregion

    #region " Convert Bytes "

    /// <summary>
    /// Decodes the start of bytes into a ValueUnion for dataKind. The buffer must be at least as
    /// long as the type (two bytes for INT, eight for LREAL, header plus characters for strings),
    /// or BitConverter and GetString throw. Kinds with no case return ValueUnion.Default.
    /// </summary>
    public static ValueUnion ConvertBytes(byte[] bytes, DataKind dataKind, byte bitMask)
    {
      ValueUnion result = ValueUnion.Default;
      switch (dataKind)
      {
        case DataKind.BOOL:
          // True only when every bit of bitMask is set: with mask 0x04, byte 0x05 gives true and
          // 0x01 gives false. A zero mask always gives true.
          result = new ValueUnion((bytes[0] & bitMask) == bitMask);
          break;
        case DataKind.BYTE:
        case DataKind.USINT:
          // Unsigned kinds up to 32 bits are widened to long, so 0xFFFF as UINT becomes 65535
          // rather than -1.
          result = new ValueUnion((long)bytes[0]);
          break;
        case DataKind.WORD:
        case DataKind.UINT:
          result = new ValueUnion((long)BitConverter.ToUInt16(bytes, 0));
          break;
        case DataKind.DWORD:
        case DataKind.UDINT:
          result = new ValueUnion((long)BitConverter.ToUInt32(bytes, 0));
          break;
        case DataKind.LWORD:
        case DataKind.ULINT:
          // 64-bit unsigned values stay ulong, since a cast to long would turn values above
          // long.MaxValue negative.
          result = new ValueUnion(BitConverter.ToUInt64(bytes, 0));
          break;
        case DataKind.SINT:
          // Casting through sbyte sign-extends: byte 0xFF becomes -1, not 255.
          result = new ValueUnion((long)(sbyte)bytes[0]);
          break;
        case DataKind.INT:
          result = new ValueUnion((long)BitConverter.ToInt16(bytes, 0));
          break;
        case DataKind.TIME:
        case DataKind.DINT:
          result = new ValueUnion((long)BitConverter.ToInt32(bytes, 0));
          break;
        case DataKind.LTIME:
        case DataKind.LINT:
          result = new ValueUnion(BitConverter.ToInt64(bytes, 0));
          break;
        case DataKind.REAL:
          result = new ValueUnion(BitConverter.ToSingle(bytes, 0));
          break;
        case DataKind.LREAL:
          result = new ValueUnion(BitConverter.ToDouble(bytes, 0));
          break;
        case DataKind.CHAR:
          result = new ValueUnion(Encoding.ASCII.GetString(bytes, 0, 1)[0]);
          break;
        case DataKind.WCHAR:
          result = new ValueUnion(Encoding.Unicode.GetString(bytes, 0, 2)[0]);
          break;
        case DataKind.STRING:
          // The count sits at index 1, so bytes {0, 2, 'A', 'B', 0} decode to "AB". Bytes after
          // the counted characters, including the terminator, are ignored.
          var charCount = bytes[1];
          result = new ValueUnion(Encoding.ASCII.GetString(bytes, STRING_HEADER_SIZE, charCount));
          break;
        case DataKind.WSTRING:
          // The 16-bit character count is read at offset 2, where ConvertValue writes it
          // (WSTRING_HEADER_SLOT). count * 2 bytes of UTF-16 text then follow the four-byte
          // header.
          var count = BitConverter.ToUInt16(bytes, STRING_HEADER_SIZE);
          result = new ValueUnion(Encoding.Unicode.GetString(bytes, WSTRING_HEADER_SIZE, count * 2));
          break;
        case DataKind.DATE:
        case DataKind.DT:
        case DataKind.TOD:
          // The 32-bit forms are widened to ulong so both widths go through the same
          // DateAndTime.Parse call.
          result = new ValueUnion(DateAndTime.Parse((ulong)BitConverter.ToUInt32(bytes, 0)));
          break;
        case DataKind.LDATE:
        case DataKind.LDT:
        case DataKind.LTOD:
          result = new ValueUnion(DateAndTime.Parse(BitConverter.ToUInt64(bytes, 0)));
          break;
      }
      return result;
    }

    #endregion

    #region " Convert Value "

    /// <summary>
    /// Encodes value into a new buffer laid out for dataKind, the reverse of ConvertBytes. Returns
    /// null for kinds with no case, so callers that index into the result need a supported kind.
    /// </summary>
    public static byte[] ConvertValue(ValueUnion value, DataKind dataKind, byte bitMask)
    {
      byte[] bytes = null;
      switch (dataKind)
      {
        case DataKind.BOOL:
          // A true BOOL writes the mask bits alone, so reading it back with the same mask gives
          // true; false writes zero.
          bytes = new byte[1] { value.BOOL ? bitMask : (byte)0 };
          break;
        case DataKind.BYTE:
        case DataKind.USINT:
        case DataKind.SINT:
          // All three one-byte kinds take their byte from the USINT field.
          bytes = new byte[1] { value.USINT };
          break;
        case DataKind.WORD:
        case DataKind.UINT:
          bytes = BitConverter.GetBytes(value.UINT);
          break;
        case DataKind.DWORD:
        case DataKind.UDINT:
          bytes = BitConverter.GetBytes(value.UDINT);
          break;
        case DataKind.LWORD:
        case DataKind.ULINT:
          bytes = BitConverter.GetBytes(value.ULINT);
          break;
        case DataKind.INT:
          bytes = BitConverter.GetBytes(value.INT);
          break;
        case DataKind.DINT:
          bytes = BitConverter.GetBytes(value.DINT);
          break;
        case DataKind.LINT:
          bytes = BitConverter.GetBytes(value.LINT);
          break;
        case DataKind.REAL:
          bytes = BitConverter.GetBytes(value.REAL);
          break;
        case DataKind.LREAL:
          bytes = BitConverter.GetBytes(value.LREAL);
          break;
        case DataKind.CHAR:
          bytes = Encoding.ASCII.GetBytes(new char[1] { value.CHAR });
          break;
        case DataKind.WCHAR:
          bytes = Encoding.Unicode.GetBytes(new char[1] { value.CHAR });
          break;
        case DataKind.STRING:
          var astring = Encoding.ASCII.GetBytes(value.STRING);
          // Header, characters and one zero terminator: "AB" becomes {0, 2, 'A', 'B', 0}, five
          // bytes.
          bytes = new byte[STRING_HEADER_SIZE + astring.Length + 1];
          bytes[STRING_HEADER_SLOT] = (byte)astring.Length;
          Buffer.BlockCopy(astring, 0, bytes, STRING_HEADER_SIZE, astring.Length);
          bytes[STRING_HEADER_SIZE + astring.Length] = (byte)0;
          break;
        case DataKind.WSTRING:
          var wString = Encoding.Unicode.GetBytes(value.STRING);
          bytes = new byte[WSTRING_HEADER_SIZE + wString.Length + 2];
          // The stored count is the string's char count, while the buffer grows by two bytes per
          // char: "AB" gives ten bytes, with 2 at index 2 and two zero terminator bytes at the
          // end.
          Buffer.BlockCopy(
            BitConverter.GetBytes((UInt16)value.STRING.Length), 0,
            bytes, WSTRING_HEADER_SLOT, 2);
          Buffer.BlockCopy(wString, 0, bytes, WSTRING_HEADER_SIZE, wString.Length);
          bytes[WSTRING_HEADER_SIZE + wString.Length] = (byte)0;
          bytes[WSTRING_HEADER_SIZE + wString.Length + 1] = (byte)0;
          break;
        case DataKind.TIME:
          // TIME is written as whole milliseconds in a 32-bit int; the cast drops any fraction.
          bytes = BitConverter.GetBytes((int)value.TIME.TotalMilliseconds);
          break;
        case DataKind.LTIME:
          // LTIME writes the double returned by TotalMilliseconds, eight bytes.
          bytes = BitConverter.GetBytes(value.TIME.TotalMilliseconds);
          break;
        case DataKind.DATE:
        case DataKind.DT:
        case DataKind.TOD:
          // DATE kinds cut the result of DateAndTime.ToSeconds to 32 bits; the L forms below pass
          // it uncut.
          bytes = BitConverter.GetBytes((UInt32)DateAndTime.ToSeconds(value.DATE));
          break;
        case DataKind.LDATE:
        case DataKind.LDT:
        case DataKind.LTOD:
          bytes = BitConverter.GetBytes(DateAndTime.ToSeconds(value.DATE));
          break;
      }
      return bytes;
    }

    #endregion

    #region " Format Value "

    /// <summary>
    /// Formats with the default formatter for the kind.
    /// </summary>
    public static string FormatValue(ValueUnion value, DataKind dataKind)
    {
      var formatter = DataTypeFormatter.GetDefaultFormatter(dataKind);
      return FormatValue(value, dataKind, formatter);
    }

    /// <summary>
    /// Renders value as text through formatter. A dump formatter receives encoded bytes instead of
    /// the typed value; any other formatter gets the field that matches dataKind.
    /// </summary>
    public static string FormatValue(ValueUnion value, DataKind dataKind, DataTypeFormatter formatter)
    {
      var result = string.Empty;
      if (formatter is DataTypeFormatterDump)
      {
        // Mask 1 makes a true BOOL dump as byte 01. The header is then cut from strings, so only
        // the characters and terminator are shown: "AB" as STRING dumps the three bytes 'A', 'B',
        // 0.
        var bytes = ConvertValue(value, dataKind, 1);
        switch (dataKind)
        {
          case DataKind.STRING:
            var bytesStr = new byte[bytes.Length - STRING_HEADER_SIZE];
            Buffer.BlockCopy(bytes, STRING_HEADER_SIZE, bytesStr, 0, bytes.Length - STRING_HEADER_SIZE);
            bytes = bytesStr;
            break;
          case DataKind.WSTRING:
            var bytesWStr = new byte[bytes.Length - WSTRING_HEADER_SIZE];
            Buffer.BlockCopy(bytes, WSTRING_HEADER_SIZE, bytesWStr, 0, bytes.Length - WSTRING_HEADER_SIZE);
            bytes = bytesWStr;
            break;
        }
        result = formatter.ToString(bytes);
        return result;
      }
      switch (dataKind)
      {
        case DataKind.BOOL:
          result = formatter.ToString(value.BOOL);
          break;
        case DataKind.BYTE:
        case DataKind.USINT:
          result = formatter.ToString(value.USINT);
          break;
        case DataKind.WORD:
        case DataKind.UINT:
          result = formatter.ToString(value.UINT);
          break;
        case DataKind.DWORD:
        case DataKind.UDINT:
          result = formatter.ToString(value.UDINT);
          break;
        case DataKind.LWORD:
        case DataKind.ULINT:
          result = formatter.ToString(value.ULINT);
          break;
        case DataKind.SINT:
          result = formatter.ToString(value.SINT);
          break;
        case DataKind.INT:
          result = formatter.ToString(value.INT);
          break;
        case DataKind.DINT:
          result = formatter.ToString(value.DINT);
          break;
        case DataKind.LINT:
          result = formatter.ToString(value.LINT);
          break;
        case DataKind.REAL:
          result = formatter.ToString(value.REAL);
          break;
        case DataKind.LREAL:
          result = formatter.ToString(value.LREAL);
          break;
        // CHAR and WCHAR share the CHAR field, as STRING and WSTRING share the STRING field below.
        case DataKind.CHAR:
        case DataKind.WCHAR:
          result = formatter.ToString(value.CHAR);
          break;
        case DataKind.STRING:
        case DataKind.WSTRING:
          result = formatter.ToString(value.STRING);
          break;
        case DataKind.TIME:
        case DataKind.LTIME:
          result = formatter.ToString(value.TIME);
          break;
        case DataKind.DATE:
        case DataKind.LDATE:
        case DataKind.DT:
        case DataKind.LDT:
        case DataKind.TOD:
        case DataKind.LTOD:
          result = formatter.ToString(value.DATE);
          break;
        default:
          result = string.Format("ToDo {0}", dataKind);
          break;
      }

      return result;
    }

    /// <summary>
    /// Decodes a raw buffer and formats it with the kind's default formatter in one step.
    /// </summary>
    public static string FormatValue(byte[] bytes, DataKind dataKind, byte bitMask)
    {
      var value = ConvertBytes(bytes, dataKind, bitMask);
      var formater = DataTypeFormatter.GetDefaultFormatter(dataKind);
      return FormatValue(value, dataKind, formater);
    }

    #endregion

    #region " Parsing Utils "

    /// <summary>
    /// Gives the byte size of a string variable: header plus capacity characters plus one
    /// terminator. With capacity 80, STRING gives 2 + 81 * 1 = 83 and WSTRING gives 4 + 81 * 2 =
    /// 166. Kinds that do not match ANY_STRING give 0.
    /// </summary>
    public static uint GetStringSize(int capacity, DataKind dataKind = DataKind.STRING)
    {
      //Validate
      if (!dataKind.MatchWith(DataKind.ANY_STRING)) return 0;
      //Get Sizes
      var headerSize = dataKind.MatchWith(DataKind.STRING) ? STRING_HEADER_SIZE : WSTRING_HEADER_SIZE;
      var charSize = dataKind.MatchWith(DataKind.STRING) ? STRING_CHAR_SIZE : WSTRING_CHAR_SIZE;
      //Return Value
      return (uint)(headerSize + ((capacity + 1) * charSize));
    }

    /// <summary>
    /// Turns user text into bytes ready to write. Each step runs only if the previous one returned
    /// null or empty text: parse, check limits and capacity, then encode. On an error message,
    /// bytes is null and that message is returned.
    /// </summary>
    public static string TryConvertValue(string textValue, DataKind dataKind, string minValue, string maxValue, int capacity, byte bitMask, out byte[] bytes)
    {
      //Parse Value
      var formatter = DataTypeFormatter.GetDefaultFormatter(dataKind);
      var parseResult = TryParseValue(textValue, dataKind, formatter, out ValueUnion value);
      if (string.IsNullOrEmpty(parseResult)) parseResult = ValidateValue(value, dataKind, minValue, maxValue, capacity);
      if (string.IsNullOrEmpty(parseResult)) bytes = ConvertValue(value, dataKind, bitMask);
      else bytes = null;
      return parseResult;
    }

    /// <summary>
    /// Parses with the default formatter for the kind.
    /// </summary>
    public static string TryParseValue(string textValue, DataKind dataKind, out ValueUnion value)
    {
      var formatter = DataTypeFormatter.GetDefaultFormatter(dataKind);
      return TryParseValue(textValue, dataKind, formatter, out value);
    }

    /// <summary>
    /// Parses textValue into value for dataKind and returns null or empty text on success,
    /// otherwise an error message. value is reset to default first, so nothing from the caller
    /// survives a failed parse.
    /// </summary>
    public static string TryParseValue(string textValue, DataKind dataKind, DataTypeFormatter formatter, out ValueUnion value)
    {
      value = default;
      string result = null;
      if (textValue == null) { return TargetingStrings.InvalidValue; }
      if (formatter is DataTypeFormatterDump)
      {
        var parseResult = formatter.TryParse(textValue, out byte[] bytes);
        if (!string.IsNullOrEmpty(parseResult)) return parseResult;
        // Dumped bytes hold only characters, so the string header is rebuilt here before
        // ConvertBytes decodes them.
        switch (dataKind)
        {
          case DataKind.STRING:
            var bytesStr = bytes;
            var length = bytesStr.Length;
            // The text ends at the first zero byte: {'A', 'B', 0, 'x'} gives length 2 and the
            // buffer {0, 2, 'A', 'B', 0}.
            for (int i = 0; i < bytesStr.Length; i++)
            {
              if (bytesStr[i] == 0) { length = i; break; }
            }
            bytes = new byte[STRING_HEADER_SIZE + length + 1];
            bytes[STRING_HEADER_SLOT] = (byte)length;
            Buffer.BlockCopy(bytesStr, 0, bytes, STRING_HEADER_SIZE, length);
            break;
          case DataKind.WSTRING:
            var bytesWStr = bytes;
            // An odd trailing byte is dropped, then the text ends at the first aligned pair of
            // zeros: {'A', 0, 'B', 0, 0, 0} keeps 4 bytes and stores count 2.
            var length2 = bytesWStr.Length - bytesWStr.Length % 2;
            for (int i = 0; i + 1 < bytesWStr.Length; i += 2)
            {
              if (bytesWStr[i] == 0 && bytesWStr[i + 1] == 0) { length2 = i; break; }
            }
            bytes = new byte[WSTRING_HEADER_SIZE + length2 + 2];
            Buffer.BlockCopy(
              BitConverter.GetBytes((UInt16)(length2 / 2)), 0,
              bytes, WSTRING_HEADER_SLOT, 2);
            Buffer.BlockCopy(bytesWStr, 0, bytes, WSTRING_HEADER_SIZE, length2);
            break;
        }
        // Mask 1 matches the mask FormatValue dumps with, so a dumped true BOOL parses back as
        // true.
        value = ConvertBytes(bytes, dataKind, 1);
        return parseResult;
      }
      switch (dataKind)
      {
        case DataKind.BOOL:
          result = formatter.TryParse(textValue, out value.BOOL);
          break;
        case DataKind.BYTE:
        case DataKind.USINT:
          result = formatter.TryParse(textValue, out value.USINT);
          break;
        case DataKind.WORD:
        case DataKind.UINT:
          result = formatter.TryParse(textValue, out value.UINT);
          break;
        case DataKind.DWORD:
        case DataKind.UDINT:
          result = formatter.TryParse(textValue, out value.UDINT);
          break;
        case DataKind.LWORD:
        case DataKind.ULINT:
          result = formatter.TryParse(textValue, out value.ULINT);
          break;
        case DataKind.SINT:
          // Signed kinds narrower than 64 bits parse into their own type, then are sign-extended
          // into LINT, so -5 parsed as SINT stores -5 in LINT.
          result = formatter.TryParse(textValue, out SByte asbyteValue);
          value.LINT = asbyteValue;
          break;
        case DataKind.INT:
          result = formatter.TryParse(textValue, out Int16 asshortValue);
          value.LINT = asshortValue;
          break;
        case DataKind.DINT:
          result = formatter.TryParse(textValue, out Int32 asintValue);
          value.LINT = asintValue;
          break;
        case DataKind.LINT:
          result = formatter.TryParse(textValue, out value.LINT);
          break;
        case DataKind.REAL:
          result = formatter.TryParse(textValue, out value.REAL);
          break;
        case DataKind.LREAL:
          result = formatter.TryParse(textValue, out value.LREAL);
          break;
        case DataKind.STRING:
          // One pair of surrounding single quotes is removed: 'AB' gives AB, while a lone quote is
          // kept, since the check needs a length above 1. Strings never report an error here;
          // their length is checked in ValidateValue.
          if (textValue.Length > 1 && textValue.StartsWith("'") && textValue.EndsWith("'"))
          {
            value.STRING = textValue.Substring(1, textValue.Length - 2);
          }
          else
          {
            value.STRING = textValue;
          }
          break;
        case DataKind.CHAR:
          // Trim removes every leading and trailing single quote, not just one pair, and there is
          // no length guard, so a lone quote becomes empty before the formatter parses it.
          if (textValue.StartsWith("'") && textValue.EndsWith("'"))
          {
            textValue = textValue.Trim('\'');
          }
          result = formatter.TryParse(textValue, out value.CHAR);
          break;
        case DataKind.WCHAR:
          // WCHAR strips double quotes, unlike CHAR.
          if (textValue.StartsWith("\"") && textValue.EndsWith("\""))
          {
            textValue = textValue.Trim('"');
          }
          result = formatter.TryParse(textValue, out value.CHAR);
          break;
        case DataKind.WSTRING:
          // WSTRING strips one pair of double quotes, with the same length guard as STRING.
          if (textValue.Length > 1 && textValue.StartsWith("\"") && textValue.EndsWith("\""))
          {
            value.STRING = textValue.Substring(1, textValue.Length - 2);
          }
          else
          {
            value.STRING = textValue;
          }
          break;
        case DataKind.TIME:
        case DataKind.LTIME:
          result = formatter.TryParse(textValue, out value.TIME);
          break;
        case DataKind.DATE:
        case DataKind.LDATE:
        case DataKind.DT:
        case DataKind.LDT:
        case DataKind.TOD:
        case DataKind.LTOD:
          result = formatter.TryParse(textValue, out value.DATE);
          break;
        default:
          // Kinds without a parser return a message naming the kind.
          result = string.Format(TargetingStrings.MissingParserForKind, dataKind.ToString());
          break;
      }

      return result;
    }

    //Validate Values
    public static string ValidateValue(ValueUnion value, DataKind dataKind, string minValue, string maxValue, int capacity)
    {
      // Checks value against optional limits given as text. A min or max that is null or does not
      // parse as the kind's type is skipped, so a limit applies only when it parses. Returns null
      // when the value passes.
      string result = null;
      switch (dataKind)
      {
        case DataKind.BYTE:
        case DataKind.WORD:
        case DataKind.DWORD:
        case DataKind.LWORD:
        case DataKind.USINT:
        case DataKind.UINT:
        case DataKind.UDINT:
        case DataKind.ULINT:
          // All unsigned kinds compare the ULINT field, so their limits are read as ulong; a
          // negative min text fails ulong parsing and is ignored.
          if (ulong.TryParse(minValue, out ulong minUInt64) && value.ULINT < minUInt64) return TargetingStrings.SubRangeOutOfLimit;
          if (ulong.TryParse(maxValue, out ulong maxUInt64) && value.ULINT > maxUInt64) return TargetingStrings.SubRangeOutOfLimit;
          break;
        case DataKind.SINT:
        case DataKind.INT:
        case DataKind.DINT:
        case DataKind.LINT:
          // Signed kinds compare the LINT field, which TryParseValue fills for each of them.
          if (long.TryParse(minValue, out long minInt64) && value.LINT < minInt64) return TargetingStrings.SubRangeOutOfLimit;
          if (long.TryParse(maxValue, out long maxInt64) && value.LINT > maxInt64) return TargetingStrings.SubRangeOutOfLimit;
          break;
        case DataKind.REAL:
          // float and double limits are parsed with the current culture's number format.
          if (float.TryParse(minValue, out float minSingle) && value.REAL < minSingle) return TargetingStrings.SubRangeOutOfLimit;
          if (float.TryParse(maxValue, out float maxSingle) && value.REAL > maxSingle) return TargetingStrings.SubRangeOutOfLimit;
          break;
        case DataKind.LREAL:
          if (double.TryParse(minValue, out double minDouble) && value.LREAL < minDouble) return TargetingStrings.SubRangeOutOfLimit;
          if (double.TryParse(maxValue, out double maxDouble) && value.LREAL > maxDouble) return TargetingStrings.SubRangeOutOfLimit;
          break;
        case DataKind.STRING:
        case DataKind.WSTRING:
          // Capacity counts characters, not bytes: with capacity 80, an 80-char string passes and
          // 81 fails. value.STRING must not be null here.
          if (value.STRING.Length > capacity) result = TargetingStrings.TooMuchLong;
          break;
      }

      return result;
    }

    #endregion
  }
}
