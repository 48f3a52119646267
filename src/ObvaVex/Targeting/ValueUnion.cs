/*
 * Stores one controller variable's value in an explicit-layout struct where every scalar field
 * overlaps the same bytes at offset 0 and text sits apart at offset 8. The struct carries no kind
 * tag, so each method takes a DataKind from the caller to choose which overlapping field to read,
 * then tests it for the default, renders literal text, boxes it, or converts it to T. Equality and
 * hashing ignore the kind and compare raw value bytes plus the string.
 */
namespace ObvaVex.Targeting
{
  using System;
  using System.Runtime.InteropServices;
  using System.Globalization;
  using ObvaVex.Utils;

  /// <summary>
  /// Writing any offset-0 field changes what every other offset-0 field reads; ULINT spans all 8 of
  /// those bytes, so the methods below use it to see the whole storage at once.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  public struct ValueUnion : IEquatable<ValueUnion>
  {
    #region . Fields .

    [FieldOffset(0)]
    public bool BOOL;

    [FieldOffset(0)]
    public sbyte SINT;

    [FieldOffset(0)]
    public short INT;

    [FieldOffset(0)]
    public int DINT;

    [FieldOffset(0)]
    public long LINT;


    [FieldOffset(0)]
    public byte USINT;

    [FieldOffset(0)]
    public ushort UINT;

    [FieldOffset(0)]
    public uint UDINT;

    [FieldOffset(0)]
    public ulong ULINT;


    [FieldOffset(0)]
    public float REAL;

    [FieldOffset(0)]
    public double LREAL;

    [FieldOffset(0)]
    public Duration TIME;

    [FieldOffset(0)]
    public DateTime DATE;

    [FieldOffset(0)]
    public char CHAR;


    /// <summary>
    /// The string reference has its own offset and is the only field outside the shared value
    /// bytes.
    /// </summary>
    [FieldOffset(8)]
    public string STRING;

    #endregion

    #region . Default Value .

    /// <summary>
    /// All value bytes are zero and STRING is empty rather than null, so this equals a value built
    /// from an empty string but not one built from null.
    /// </summary>
    public static readonly ValueUnion Default = new ValueUnion(string.Empty);

    #endregion

    #region . Constructors .

    /// <summary>
    /// Every constructor chains to this() to zero the whole storage before writing one field, so
    /// bytes a narrower field does not cover read as zero; on a little-endian machine new
    /// ValueUnion(true) leaves ULINT equal to 1.
    /// </summary>
    public ValueUnion(bool value) : this() => BOOL = value;
    public ValueUnion(long value) : this() => LINT = value;

    public ValueUnion(ulong value) : this() => ULINT = value;

    public ValueUnion(float value) : this() => REAL = value;

    public ValueUnion(double value) : this() => LREAL = value;

    public ValueUnion(DateTime value) : this() => DATE = value;

    public ValueUnion(char value) : this() => CHAR = value;

    public ValueUnion(string value) : this() => STRING = value;

    #endregion

    #region . Methods .

    /// <summary>
    /// Integer and bit-string kinds test all 8 bytes through ULINT rather than the kind's own
    /// width, so the result depends on the upper bytes being zero as the constructors leave them;
    /// kinds not listed return false.
    /// </summary>
    public bool HasDefaultValue(DataKind kind)
    {
      switch (kind)
      {
        case DataKind.BOOL:
          return !BOOL;
        case DataKind.BYTE:
        case DataKind.WORD:
        case DataKind.DWORD:
        case DataKind.LWORD:
          return ULINT == 0;
        case DataKind.SINT:
        case DataKind.INT:
        case DataKind.DINT:
        case DataKind.LINT:
        case DataKind.USINT:
        case DataKind.UINT:
        case DataKind.UDINT:
        case DataKind.ULINT:
          return ULINT == 0;
        case DataKind.REAL:
          return REAL == 0;
        case DataKind.LREAL:
          return LREAL == 0;
        case DataKind.CHAR:
        case DataKind.WCHAR:
          return CHAR == '\0';
        case DataKind.STRING:
        case DataKind.WSTRING:
          return string.IsNullOrEmpty(STRING);
        case DataKind.TIME:
        case DataKind.LTIME:
          return TIME == 0;
        case DataKind.DATE:
        case DataKind.LDATE:
        case DataKind.DT:
        case DataKind.LDT:
        case DataKind.TOD:
        case DataKind.LTOD:
          return DATE == default(DateTime);
        default:
          return false;
      }
    }

    /// <summary>
    /// Integers use the current culture's default formatting, while reals and dates use the
    /// invariant culture so the decimal point and separators do not vary by machine; kinds not
    /// listed give an empty string.
    /// </summary>
    public string ToText(DataKind kind)
    {
      switch (kind)
      {
        case DataKind.BOOL:
          return BOOL ? "TRUE" : "FALSE";
        case DataKind.SINT:
          return SINT.ToString();
        case DataKind.INT:
          return INT.ToString();
        case DataKind.DINT:
          return DINT.ToString();
        case DataKind.LINT:
          return LINT.ToString();
        case DataKind.USINT:
          return USINT.ToString();
        case DataKind.UINT:
          return UINT.ToString();
        case DataKind.UDINT:
          return UDINT.ToString();
        case DataKind.ULINT:
          return ULINT.ToString();

        //Bin Types
        case DataKind.BYTE:
          // Bit strings print the kind's own width in uppercase hex, so a WORD holding 255 gives
          // 16#FF.
          return "16#" + USINT.ToString("X");
        case DataKind.WORD:
          return "16#" + UINT.ToString("X");
        case DataKind.DWORD:
          return "16#" + UDINT.ToString("X");
        case DataKind.LWORD:
          return "16#" + ULINT.ToString("X");

        //Real Types
        case DataKind.REAL:
          return REAL.ToString(System.Globalization.CultureInfo.InvariantCulture);
        case DataKind.LREAL:
          return LREAL.ToString(System.Globalization.CultureInfo.InvariantCulture);

        //Character types
        case DataKind.CHAR:
          // Control characters become a dollar sign and two hex digits inside the quotes, so a
          // line feed (10) gives '$0A'; other characters are quoted as they are.
          if (char.IsControl(CHAR))
            return string.Format("'${0:X2}'", Convert.ToInt16(CHAR));
          else return string.Format("'{0}'", CHAR);
        case DataKind.WCHAR:
          if (char.IsControl(CHAR))
            return string.Format("\"${0:X2}\"", Convert.ToInt16(CHAR));
          else return string.Format("\"{0}\"", CHAR);
        case DataKind.STRING:
          // The stored text goes between the quotes unchanged, and a null STRING yields two quote
          // marks with nothing between them.
          return "'" + STRING + "'";
        case DataKind.WSTRING:
          return "\"" + STRING + "\"";

        //Date and Time types
        case DataKind.TIME:
        case DataKind.LTIME:
          return TIME.ToString();
        case DataKind.DATE:
        case DataKind.LDATE:
          return DATE.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        case DataKind.DT:
        case DataKind.LDT:
          // DT and LDT join the date and a 24-hour time with a hyphen.
          return DATE.ToString("yyyy-MM-dd-HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        case DataKind.TOD:
        case DataKind.LTOD:
          return DATE.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Unsigned and bit-string kinds all return the full ULINT as a boxed ulong whatever their
    /// width, while signed kinds return their exact-width type; kinds not listed return null.
    /// </summary>
    public object ToObject(DataKind kind)
    {
      switch (kind)
      {
        case DataKind.BOOL:
          return BOOL;

        case DataKind.SINT:
          return SINT;
        case DataKind.INT:
          return INT;
        case DataKind.DINT:
          return DINT;
        case DataKind.LINT:
          return LINT;

        case DataKind.USINT:
        case DataKind.UINT:
        case DataKind.UDINT:
        case DataKind.ULINT:
        case DataKind.BYTE:
        case DataKind.WORD:
        case DataKind.DWORD:
        case DataKind.LWORD:
          return ULINT;

        case DataKind.REAL:
          return REAL;
        case DataKind.LREAL:
          return LREAL;


        case DataKind.CHAR:
        case DataKind.WCHAR:
          return CHAR;
        case DataKind.STRING:
        case DataKind.WSTRING:
          return STRING;

        case DataKind.TIME:
        case DataKind.LTIME:
          return TIME;
        case DataKind.DATE:
        case DataKind.LDATE:
        case DataKind.DT:
        case DataKind.LDT:
        case DataKind.TOD:
        case DataKind.LTOD:
          return DATE;

        default:
          return null;
      }
    }

    /// <summary>
    /// Reads the same field ToObject would pick for the kind and converts it to T through the
    /// ChangeType extension; kinds not listed return default(T).
    /// </summary>
    public T ToValue<T>(DataKind kind) where T: struct, IComparable, IComparable<T>, IConvertible, IEquatable<T>
    {
      T value = default(T);
      switch (kind)
      {
        case DataKind.BOOL:
          value = BOOL.ChangeType<T>();
          break;

        case DataKind.SINT:
          value = SINT.ChangeType<T>();
          break;
        case DataKind.INT:
          value = INT.ChangeType<T>();
          break;
        case DataKind.DINT:
          value = DINT.ChangeType<T>();
          break;
        case DataKind.LINT:
          value = LINT.ChangeType<T>();
          break;

        case DataKind.USINT:
        case DataKind.UINT:
        case DataKind.UDINT:
        case DataKind.ULINT:
        case DataKind.BYTE:
        case DataKind.WORD:
        case DataKind.DWORD:
        case DataKind.LWORD:
          value = ULINT.ChangeType<T>();
          break;

        case DataKind.REAL:
          value = REAL.ChangeType<T>();
          break;
        case DataKind.LREAL:
          value = LREAL.ChangeType<T>();
          break;


        case DataKind.CHAR:
        case DataKind.WCHAR:
          value = CHAR.ChangeType<T>();
          break;
        case DataKind.STRING:
        case DataKind.WSTRING:
          value = STRING.ChangeType<T>();
          break;

        case DataKind.TIME:
        case DataKind.LTIME:
          value = TIME.ChangeType<T>();
          break;
        case DataKind.DATE:
        case DataKind.LDATE:
        case DataKind.DT:
        case DataKind.LDT:
        case DataKind.TOD:
        case DataKind.LTOD:
          value = DATE.ChangeType<T>();
          break;

        default:
          break;
      }
      return value;
    }

    #endregion

    #region . Interfaces .

    /// <summary>
    /// Compares the 8 value bytes through ULINT and the strings by value, so the kind plays no
    /// part: a BOOL true and an INT 1 compare equal.
    /// </summary>
    public bool Equals(ValueUnion other) => ULINT == other.ULINT && STRING == other.STRING;

    public override bool Equals(object obj) => obj is ValueUnion && Equals((ValueUnion)obj);

    /// <summary>
    /// Values that are equal share ULINT, so hashing only the value bytes keeps equal values on the
    /// same hash even with STRING left out.
    /// </summary>
    public override int GetHashCode() => ULINT.GetHashCode();

    #endregion
  }
}
