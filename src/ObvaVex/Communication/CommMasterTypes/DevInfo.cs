/*
 * Holds a device's extra hardware info as a length-prefixed byte block and decodes it according to
 * the device family. The constructor treats the first byte as the payload length and copies that
 * many following bytes into Raw. GetConfig then returns a simulator view for family 0 and a
 * standard board view for any other family, boxed as object.
 */
using System;
using System.Text;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct DevInfo
	{
        public const int DevInfoSize = 48;

        public Byte[] Raw;

		public DevInfo(byte[] raw)
		{
			// get size
			byte tmp = raw[0];
			// raw must hold at least 1 + raw[0] bytes; raw[0] = 7 copies bytes 1 to 7.
			Raw = new byte[tmp];
			System.Buffer.BlockCopy(raw, 1, Raw, 0, tmp);
		}


		public object GetConfig(DevID devId)
		{
			if (devId.DevFamilyId == DevID.DeviceFamilySimulator)
				return new HWMoreInfoSim(Raw);
			return new HWMoreInfoStd(Raw);
		}
		
		public struct HWMoreInfoStd
		{
			public UInt16 BoardType;
			public byte NumIoChip;
			public byte U { get; set; }
			public byte Y { get; set; }
			public byte ID { get; set; }
			public byte NO { get; set; }
			public HWChips[] Chips { get; set; }


			public HWMoreInfoStd(byte[] raw)
			{
				int Counter = 0;
				// Three layouts are recognized: exactly 2 bytes gives only BoardType; 7 to 47
				// bytes adds five header bytes and NumIoChip chip records of 5 bytes each; any
				// other length, or null, zeroes everything.
				if (raw == null)
				{
					BoardType = (UInt16)0x0000;
					NumIoChip = U = Y = ID = NO = (byte)0;
					Chips = new HWChips[] { };
				}
				else if (raw.Length == 2)
				{
					BoardType = System.BitConverter.ToUInt16(raw, Counter); Counter += 2;
					NumIoChip = U = Y = ID = NO = (byte)0;
					Chips = new HWChips[] { };
				}
				else if (raw.Length >= 7 && raw.Length < DevInfoSize)
				{
					BoardType = System.BitConverter.ToUInt16(raw, Counter); Counter += 2;
					NumIoChip = raw[Counter]; Counter++;
					U = raw[Counter]; Counter++;
					Y = raw[Counter]; Counter++;
					ID = raw[Counter]; Counter++;
					NO = raw[Counter]; Counter++;
					// Chip records start at offset 7, so NumIoChip 2 needs 7 + 2×5 = 17 bytes, or
					// BlockCopy throws.
					Chips = new HWChips[NumIoChip];
					for (int i = 0; i < NumIoChip; i++)
					{
						byte[] tmp = new byte[HWChips.HWChipsSize];
						Buffer.BlockCopy(raw, Counter, tmp, 0, HWChips.HWChipsSize);
						Chips[i] = new HWChips(tmp);
						Counter += HWChips.HWChipsSize;
					}
				}
				else
				{
					BoardType = (UInt16)0x0000;
					NumIoChip = U = Y = ID = NO = (byte)0;
					Chips = new HWChips[] { };
				}
			}


			public struct HWChips
			{
				public const int HWChipsSize = 5;

				public byte Present;
				public ushort Fw;
				public ushort Hw;

				public HWChips(byte[] tmp)
				{
					int Counter = 0;
					Present = tmp[Counter]; Counter++;
					Fw = System.BitConverter.ToUInt16(tmp, Counter); Counter += 2;
					Hw = System.BitConverter.ToUInt16(tmp, Counter); Counter += 2;
				}


				public override string ToString()
				{
					// Versions print in hex, and a nonzero Present appends " + ChipIO".
					return string.Format("Ver HW {0:X}, Ver FW {1:X}", Hw, Fw) + ((Present > 0) ? " + ChipIO" : "");
				}
			}
		}


		public struct HWMoreInfoSim
		{
			string Sim;


			public HWMoreInfoSim(byte[] raw)
			{
				// Trailing NUL padding is trimmed; Sim is private, and ToString returns fixed text
				// instead.
				if (raw != null)
					Sim = (new ASCIIEncoding()).GetString(raw).TrimEnd('\0');
				else
					Sim = "";
			}


			public override string ToString() 
			{
				return "No info for Simulator";
			}
		}
	}
}
