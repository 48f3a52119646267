/*
 * Bit masks for variable data types. Each elementary kind owns one bit of a 64-bit value, group
 * names OR those bits together, and alias names reuse an existing value. A mask test such as (kind
 * & DataKind.ANY_INT) != 0 therefore asks whether a kind belongs to a group. Bits 0 to 29 hold the
 * internal types and bits 30 to 39 the kinds of other device families.
 */
using System;

namespace ObvaVex.Targeting
{
    [Flags]
    public enum DataKind : Int64
    {
        // Internal variable type:
        NONE                = 0x00000000L,
        /// <summary>
        /// Unsigned bit-string types take bits 0 to 4 and together form ANY_BIT, 0x1F.
        /// </summary>
        BOOL                = 0x00000001L,  // 1-bit Unsigned
        BYTE                = 0x00000002L,  // 8-bits Unsigned
        WORD                = 0x00000004L,  // 16-bits Unsigned
        DWORD               = 0x00000008L,  // 32-bits Unsigned
        LWORD               = 0x00000010L,  // 64-bits Unsigned

        /// <summary>
        /// Signed integers take bits 5 to 8, so ANY_SIGNED is 0x20|0x40|0x80|0x100 = 0x1E0.
        /// </summary>
        SINT                = 0x00000020L,  // 8-bits Signed (2's complement)
        INT                 = 0x00000040L,  // 16-bits Signed (2's complement)
        DINT                = 0x00000080L,  // 32-bits Signed (2's complement)
        LINT                = 0x00000100L,  // 64-bits Signed (2's complement)

        /// <summary>
        /// Unsigned integers take bits 9 to 12, giving ANY_UNSIGNED 0x1E00 and, with the signed
        /// bits, ANY_INT 0x1FE0; BYTE to LWORD are not part of ANY_INT.
        /// </summary>
        USINT               = 0x00000200L,
        UINT                = 0x00000400L,
        UDINT               = 0x00000800L,
        ULINT               = 0x00001000L,

        REAL                = 0x00002000L,
        LREAL               = 0x00004000L,

        STRING              = 0x00008000L,
        WSTRING             = 0x00010000L,
        CHAR                = 0x00020000L,
        WCHAR               = 0x00040000L,

        TIME                = 0x00080000L,
        LTIME               = 0x00100000L,
        DATE                = 0x00200000L,
        LDATE               = 0x00400000L,
        DT                  = 0x00800000L,
        LDT                 = 0x01000000L,
        TOD                 = 0x02000000L,
        LTOD                = 0x04000000L,

        ARRAY               = 0x08000000L,  // Handle as defined in ARRAY_HANDLE
        STRUCT              = 0x10000000L,  // Handle as defined in STRUCT_HANDLE
        /// <summary>
        /// TASK has its own bit but belongs to no combined group below, ANY included.
        /// </summary>
        TASK                = 0x20000000L,

        //Combined datatypes
        ANY_MAGNITUDE       = (REAL|LREAL|ANY_INT|TIME|LTIME),
        /// <summary>
        /// ANY_MAGNITUDE, just above, uses ANY_INT before its declaration; C# accepts such forward
        /// references between enum members as long as they are not circular.
        /// </summary>
        ANY_NUM             = (ANY_REAL|ANY_INT),
        ANY_REAL            = (REAL|LREAL),
        ANY_INT             = (ANY_UNSIGNED|ANY_SIGNED),
        ANY_UNSIGNED        = (USINT|UINT|UDINT|ULINT),
        ANY_SIGNED          = (SINT|INT|DINT|LINT),
        ANY_DURATION        = (TIME|LTIME),
        ANY_BYTE            = (BYTE|WORD|DWORD|LWORD),
        ANY_BIT             = (BOOL|ANY_BYTE),
        ANY_CHARS           = (CHAR|WCHAR|STRING|WSTRING),
        ANY_STRING          = (STRING|WSTRING),
        ANY_CHAR            = (CHAR|WCHAR),

        ANY_DATE_SHORT      = (DATE|TOD|DT),
        ANY_DATE_LONG       = (LDATE|LTOD|LDT),
        ANY_DATE            = (ANY_DATE_SHORT|ANY_DATE_LONG),

        /// <summary>
        /// BOOL is repeated here although ANY_BIT already holds it, which changes nothing under OR;
        /// the group covers bits 0 to 26.
        /// </summary>
        ANY_ELEMENTARY      = (BOOL|ANY_BIT|ANY_NUM|ANY_DURATION|ANY_DATE|ANY_CHARS),
        ANY_DERIVED         = (ARRAY|STRUCT),

        /// <summary>
        /// ANY is therefore 0x1FFFFFFF, bits 0 to 28, leaving out TASK and the other-family kinds.
        /// </summary>
        ANY                 = (ANY_ELEMENTARY|ANY_DERIVED),

        /// <summary>
        /// Width groups mix signedness and characters: CHAR counts as 8-bit and WCHAR as 16-bit.
        /// </summary>
        ANY_INT_8           = (BYTE | SINT | USINT | CHAR),
        ANY_INT_16          = (WORD | INT | UINT | WCHAR),
        ANY_INT_32          = (DWORD | DINT | UDINT),
        ANY_INT_64          = (LWORD|LINT|ULINT),

        /// <summary>
        /// ANY_32 adds REAL, TIME and the short date forms to the 32-bit integers; ANY_LONG adds
        /// LREAL, LTIME and the long date forms to the 64-bit ones.
        /// </summary>
        ANY_32              = (ANY_INT_32|REAL|TIME|ANY_DATE_SHORT),
        ANY_LONG            = (ANY_INT_64|LREAL|LTIME|ANY_DATE_LONG),

        // Kinds of other device families, each with its own encoding:
        Enumeration         = 0x0000000040000000L,
        /// <summary>
        /// Other-family kinds run from bit 30 up to BASIC_FLOAT at 0x8000000000, bit 39, above
        /// every internal group mask.
        /// </summary>
        OctetString         = 0x0000000080000000L,
        CodeParameter       = 0x0000000100000000L,
        FixStr              = 0x0000000200000000L,  // Fixed-length string
        UFix32              = 0x0000000400000000L,  // 32-bits Unsigned fixed point
        SFix32              = 0x0000000800000000L,  // 32-bits Signed fixed point
        SE_ASCII            = 0x0000001000000000L,
        SE_ASCII_NULL_ENDED = 0x0000002000000000L,
        ASCII_NULL_ENDED    = 0x0000004000000000L,
        BASIC_FLOAT         = 0x0000008000000000L,

        // Other names of the internal variable types:
        Unknown             = NONE,
        /// <summary>
        /// Aliases share their target's value, so they compare equal and test the same, and
        /// Enum.ToString may print any of the names that share it.
        /// </summary>
        Bool                = BOOL,
        BIT_BOOL            = BOOL,
        Byte                = BYTE,
        BYTE8               = BYTE,
        Word                = WORD,
        DWord               = DWORD,
        LWord               = LWORD,
        SInt                = SINT,
        INT8                = SINT,
        Sint8               = SINT,
        Int                 = INT,
        INT16               = INT,
        Int16               = INT,
        Sint16              = INT,
        Integer             = INT,  // Legacy Modbus register
        DInt                = DINT,
        INT32               = DINT,
        Sint32              = DINT,
        LInt                = LINT,
        INT64               = LINT,
        Sint64              = LINT,
        Signed64            = LINT,
        USInt               = USINT,
        UINT8               = USINT,
        Uint8               = USINT,
        UInt                = UINT,
        UINT16              = UINT,
        UInt16              = UINT,
        Uint16              = UINT,
        UDInt               = UDINT,
        UINT32              = UDINT,
        Uint32              = UDINT,
        ULInt               = ULINT,
        UINT64              = ULINT,
        Uint64              = ULINT,
        Unsigned64          = ULINT,
        Real                = REAL,
        FLOAT32             = REAL,
        SingleFloat         = REAL,
        LReal               = LREAL,
        FLOAT64             = LREAL,
        /// <summary>
        /// Float shares LREAL's bit 0x4000, the same value as FLOAT64, while Real, FLOAT32 and
        /// SingleFloat share REAL's 0x2000.
        /// </summary>
        Float               = LREAL,
        String              = STRING,
        ASCII               = STRING,
        Char                = CHAR,
        WChar               = WCHAR,
        Time                = TIME,
        LTime               = LTIME,
        Date                = DATE,
        LDate               = LDATE,
        DateAndTime         = DT,
        DateTime            = DT,
        BIT_DATE_AND_TIME   = DT,
        LDateAndTime        = LDT,
        TimeOfDay           = TOD,
        BIT_TIME            = TOD,
        LTimeOfDay          = LTOD,

        // Other names of the combined datatypes:
        Numerics            = ANY_NUM,
        /// <summary>
        /// Numeric_Float, Real32Group, Numeric_Double and Real64Group below name single bits, not
        /// groups.
        /// </summary>
        Numeric_SignedInt   = ANY_SIGNED,
        SHORT_INT_Full      = ANY_SIGNED,
        Numeric_UnsignedInt = ANY_UNSIGNED,
        UNSIGNED_INT_Full   = ANY_UNSIGNED,
        Numeric_Float       = REAL,
        Real32Group         = REAL,
        Numeric_Double      = LREAL,
        Real64Group         = LREAL,
        /// <summary>
        /// ANY_BIT|ANY_NUM = 0x1F|0x7FE0 = 0x7FFF, bits 0 to 14.
        /// </summary>
        ALL_BinaryValue     = (ANY_BIT|ANY_NUM),
    }
}
