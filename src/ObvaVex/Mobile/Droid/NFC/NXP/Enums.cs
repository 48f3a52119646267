/*
 * Byte values and bit positions for NTAG I2C registers, reply codes and modes. It also holds
 * NTAGProduct, whose numbers are the EEPROM sizes in bytes that WriteEEPROM checks data lengths
 * against. Several NTAGProduct names share one number, so a comparison cannot tell the T, V and 1k
 * Plus variants from the base parts. ToString on such a value may print any of the names that
 * share it.
 */
using Android.Nfc.Tech;
using System;

namespace ObvaVex.Mobile.NFC.NXP {
    /// <summary>
    /// Acknowledge and negative acknowledge codes answered by the tag.
    /// </summary>
    public enum ACK_NAK : byte {
        /// <summary>
        /// The byte underlying type lets a one-byte reply be cast straight to a member.
        /// </summary>
        ACK = 0x0A,
        InvalidArgument = 0x00,
        ParityOrCRCError = 0x01,
        ArbiterLockedToI2C = 0x03,
        NegativePWD_AUTHCmdLimit = 0x04,
        EEPROMWriteError = 0x07
    }

    /// <summary>
    /// Bit offsets inside the ACCESS register.
    /// </summary>
    public enum Access_Offset : byte {
        /// <summary>
        /// Bit numbers, not masks: 1 &lt;&lt; NFC_PROT is 0x80, the mask ProtectPlus sets and
        /// GetProtectionPlus tests in ACCESS byte 0.
        /// </summary>
        NFC_PROT = 7,
        NFC_DIS_SEC1 = 5,
        AUTH_LIM = 0
    }

    /// <summary>
    /// Byte offsets inside the configuration registers.
    /// </summary>
    public enum CR_Offset : byte {
        /// <summary>
        /// Byte positions 0 to 7 inside the configuration block.
        /// </summary>
        NC_REG = 0,
        LAST_NDEF_PAGE = 1,
        SM_REG = 2,
        WDT_LS = 3,
        WDT_MS = 4,
        I2C_CLOCK_STR = 5,
        REG_LOCK = 6,
        FIXED = 7
    }

    /// <summary>
    /// Bits of the NC_REG register.
    /// </summary>
    [Flags]
    public enum NC_REG : byte {
        PTHRU_DIR = 0x01,
        SRAM_MIRROR_ON_OFF = 0x02,
        /// <summary>
        /// FD_ON and FD_OFF each span two bits (0x0C and 0x30), so HasFlag on either is true only
        /// when both of its bits are set.
        /// </summary>
        FD_ON = 0x0C,
        FD_OFF = 0x30,
        PTHRU_ON_OFF = 0x40,
        I2C_RST_ON_OFF = 0x80
    }

    /// <summary>
    /// Bits of the NS_REG register.
    /// </summary>
    [Flags]
    public enum NS_REG : byte {
        /// <summary>
        /// One bit per member, so a status byte can be tested with a mask or HasFlag.
        /// </summary>
        RF_FIELD_PRESENT = 0x01,
        EEPROM_WR_BUSY = 0x02,
        EEPROM_WR_ERR = 0x04,
        SRAM_RF_READY = 0x08,
        SRAM_I2C_READY = 0x10,
        RF_LOCKED = 0x20,
        I2C_LOCKED = 0x40,
        NDEF_DATA_READ = 0x80
    }

    /// <summary>
    /// Page addresses of the NTAG I2C registers and memory areas.
    /// </summary>
    public enum NTAGI2CRegister : byte {
        /// <summary>
        /// Used as 8-bit page numbers after SectorSelect(0). Read and Write take casts such as
        /// (byte)AUTH0, and Auth passes Capability_Container, 0x03, as the AUTH0 start.
        /// </summary>
        Session = 0xF8,
        Session_PLUS = 0xEC,
        Configuration = 0xE8,
        SRAM_Begin = 0xF0,
        Capability_Container = 0x03,
        User_Memory_Begin = 0x04,
        UID = 0x00,
        AUTH0 = 0xE3,
        ACCESS = 0xE4,
        PWD = 0xE5,
        PACK = 0xE6,
        PT_I2C = 0xE7
    }

    /// <summary>
    /// List of NDEF tags supported.
    /// </summary>
    public enum NTAGProduct {
        /// <summary>
        /// Only for logical use
        /// </summary>
        Unknown = 0x0000,
        /// <summary>
        /// 888 Bytes NDEF EEPROM
        /// </summary>
        NTAG_I2C_1k = 888,
        /// <summary>
        /// 1904 Bytes NDEF EEPROM
        /// </summary>
        NTAG_I2C_2k = 1904,
        /// <summary>
        /// 888 Bytes NDEF EEPROM
        /// </summary>
        NTAG_I2C_1k_T = NTAG_I2C_1k,
        /// <summary>
        /// 1904 Bytes NDEF EEPROM
        /// </summary>
        NTAG_I2C_2k_T = NTAG_I2C_2k,
        /// <summary>
        /// 888 Bytes NDEF EEPROM
        /// </summary>
        NTAG_I2C_1k_V = NTAG_I2C_1k,
        /// <summary>
        /// 1904 Bytes NDEF EEPROM
        /// </summary>
        NTAG_I2C_2k_V = NTAG_I2C_2k,
        /// <summary>
        /// 888 Bytes NDEF EEPROM
        /// </summary>
        NTAG_I2C_1k_Plus = NTAG_I2C_1k,
        /// <summary>
        /// 1912 Bytes NDEF EEPROM
        /// </summary>
        NTAG_I2C_2k_Plus = 1912,
        /// <summary>
        /// MIKROE-4827 NTAG I2C 1k Click 720 Bytes NDEF EEPROM
        /// </summary>
        MTAG_I2C_1k = 720,
        /// <summary>
        /// MIKROE-4828 NTAG I2C 2k Click 1440 Bytes NDEF EEPROM
        /// </summary>
        MTAG_I2C_2k = 1440
    }

    /// <summary>
    /// Read and write modes of the NTAG I2C.
    /// </summary>
    public enum NTAGReadWriteMethods {
        FastMode = 0,
        PollingMode = 1,
        Error = 2
    }

    /// <summary>
    /// Bit offsets inside the PT_I2C register.
    /// </summary>
    public enum PT_I2C_Offset : byte {
        /// <summary>
        /// Bit numbers: 1 &lt;&lt; SRAM_PROT is 0x04, the PT_I2C mask that ProtectPlus sets and
        /// GetProtectionPlus tests.
        /// </summary>
        K2_PROT = 3,
        SRAM_PROT = 2,
        I2C_PROT = 0
    }
}
