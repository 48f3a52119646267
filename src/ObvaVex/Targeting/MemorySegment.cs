/*
 * Memory segment codes stored in one byte, numbered consecutively from None (0x00) to Code (0x1A).
 */
using System;

namespace ObvaVex.Targeting
{
    public enum MemorySegment :  byte
    {
        /// <summary>
        /// None is zero and so the default; casting an unlisted byte to this enum is not rejected.
        /// </summary>
        None            = 0x00,
        Constant        = 0x01,
        Evaluation      = 0x02,
        Global          = 0x03,
        Input           = 0x04,
        Local           = 0x05,
        Member          = 0x06,
        Memory          = 0x07,
        Output          = 0x08,
        Persistent      = 0x09,
        Retain          = 0x0A,
        Return          = 0x0B,
        Static          = 0x0C,
        Ram             = 0x0D,
        Rom             = 0x0E,
        Nfc             = 0x0F,
        Log             = 0x10,
        EEPROM          = 0x11,
        /// <summary>
        /// Constants (0x12) is a separate value from Constant (0x01).
        /// </summary>
        Constants       = 0x12,
        NVRAM           = 0x13,
        Stack           = 0x14,
        Temporal        = 0x15,
        ProgIn          = 0x16,
        ProgOut         = 0x17,
        InAddress       = 0x18,
        OutAddress      = 0x19,
        Code            = 0x1A
    }
}
