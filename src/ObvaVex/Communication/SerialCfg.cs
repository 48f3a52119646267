/*
 * Keeps one serial port setup, defaulting to 115200 baud, 8 data bits and one stop bit, and
 * converts it to and from short text. ToString joins the port, a colon and the four settings;
 * Parse reads only the settings part, taking the last three characters as data bits, parity letter
 * and stop bits and everything before them as the baud rate.
 */
using ObvaVex.Communication;
using ObvaVex.Services;
using System;
using ObvaVex.Communication.CommMasterTypes;

namespace ObvaVex.Communication
{
    public class SerialCfg : IEquatable<SerialCfg>
    {
        public const Baudrates DEFAULT_BAUDRATE = Baudrates.Baud_115200;
        public const Bits DEFAULT_DATABITS = Bits.Bits_8;
        public const StopBits DEFAULT_STOPBITS = StopBits.One;
        public const Parity DEFAULT_PARITY = Parity.None;

        public String ComPort { get; set; }
        public Baudrates BaudRate { get; set; } = DEFAULT_BAUDRATE;
        public Bits DataBits { get; set; } = DEFAULT_DATABITS;
        public StopBits StopBits { get; set; } = DEFAULT_STOPBITS;
        public Parity Parity { get; set; }

        public SerialCfg(String comPort = null)
        {
            this.ComPort = comPort;
        }

        public override string ToString()
        {
            // Parity is written as the first letter of its enum name and stop bits as their
            // numeric value, so no parity with one stop bit ends in "N1".
            return String.Format("{0}:{1}{2}{3}{4}", this.ComPort, this.BaudRate, this.DataBits, this.Parity.ToString().Substring(0, 1), (Int32)this.StopBits);
        }

        public bool Equals(SerialCfg other)
        {
            return this.ComPort == other.ComPort &&
                this.BaudRate == other.BaudRate &&
                this.DataBits == other.DataBits &&
                this.StopBits == other.StopBits &&
                this.Parity == other.Parity;
        }

        /// <summary>
        /// Each property is assigned as soon as its part parses, so a false return can leave
        /// earlier settings already changed.
        /// </summary>
        public bool Parse(String cfg)
        {
            if (cfg.Length <= 3)
            {
                return false;
            }
            // For "1152008N1" this prefix is "115200", and "8", "N" and "1" follow.
            if (!Enum.TryParse(cfg.Substring(0, cfg.Length - 3), out Baudrates baudRate))
                return false;

            BaudRate = baudRate;

            if (!Enum.TryParse(cfg.Substring(cfg.Length - 3, 1), out Bits bits))
                return false;

            DataBits = bits;

            String parityStr = cfg.Substring(cfg.Length - 2, 1);
            Parity parity = Parity.None;
            Boolean found = false;
            // The first Parity name, in declaration order, whose initial letter matches wins.
            foreach (String s in Enum.GetNames(typeof(Parity)))
            {
                if (s.Substring(0, 1) == parityStr)
                {
                    if (Enum.TryParse(s, out parity))
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                return false;
            }
            Parity = parity;

            if (!Enum.TryParse(cfg.Substring(cfg.Length - 1, 1), out StopBits stopbits))
                return false;

            StopBits = stopbits;

            return true;
        }
    }
}
