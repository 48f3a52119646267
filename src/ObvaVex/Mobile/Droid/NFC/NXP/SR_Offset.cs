#nullable enable
namespace ObvaVex.Mobile.NFC.NXP
{
	/// <summary>
	/// Manage the internal Register.
	/// 
	/// Offset Name    Size Content                      For NDEF type 1 emulation
	/// 0x000  NC_REG    1 NFC configuration             Set to 0x01
	/// 0x001  LAST_NDEF 1 Last NDEF page
	/// 0x002  SM_REG    1 Session configuration         Set to 0xF8
	/// 0x003  WDT_LS    1 Watchdog configuration (bits7:0)
	/// 0x004  WDT_MS    1 Watchdog configuration (bits14:8)
	/// 0x005  I2C_CLOCK_STR 1 Enable I2C clock stretching Set to 0x01
	/// 0x006  NS_REG    1 NFC state [read-only register] Set to 0x00
	/// 0x007  Fixed     1 Used to represent the size of blocks 0x2D
	/// </summary>
	public enum SR_Offset : byte
	{
		NC_REG = 0x00,

		LAST_NDEF_PAGE = 0x01,

		SM_REG = 0x02,

		WDT_LS = 0x03,

		WDT_MS = 0x04,

		I2C_CLOCK_STR = 0x05,

		NS_REG = 0x06,

		FIXED = 0x07
	}
}
