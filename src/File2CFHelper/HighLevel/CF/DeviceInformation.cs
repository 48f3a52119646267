/*
 * Stores Section entries keyed by int and Info-keyed strings; SetInfo converts "0x" hex to decimal
 * text before storing, and GetInfo returns "" when an entry is absent.
 */
using System;
using System.Collections.Generic;

namespace File2CFHelper.HighLevel.CF
{
    public class DeviceInformation
    {
        private Dictionary<int, Section> sections;

        public enum Info
        {
            WatchdogPosition,
            WatchdogValue,
            WatchdogDelay,
            TestPosition,
            TestRefresh1,
            TestRefresh2,
            WritingTime,
            RamBaseOffset,
            EPPCommandAddr,
            EPPCommandValue,
            EPPCommandResultAddr,
            EPPCommandResultMask,
            EPPCommandResultValue
        }

        Dictionary<Info, string> infos;

        public DeviceInformation()
        {
            sections = new Dictionary<int, Section>();
            infos = new Dictionary<Info, string>();
        }

        public Dictionary<int, Section> Sections
        {
            get { return sections; }
            set { sections = value; }
        }

        /// <summary>
        /// Only a getter, but the dictionary itself is mutable, so writes made through it skip the
        /// hex conversion SetInfo applies.
        /// </summary>
        public Dictionary<Info, string> Infos
        {
            get { return infos; }
        }

        public void SetInfo(Info info, string value)
        {
            if (infos.ContainsKey(info))
            {
                infos[info] = Hex2Int(value);
            }
            else
            {
                infos.Add(info, Hex2Int(value));
            }
        }

        /// <summary>
        /// An empty result can mean either that the entry was never set or that its hex value
        /// failed to parse.
        /// </summary>
        public string GetInfo(Info info)
        {
            if (infos.ContainsKey(info))
            {
                return infos[info];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Example: "0x1F" gives "31", "0xFFFFFFFF" gives "-1" because the hex digits fill the
        /// Int32 bits, and "0x" alone or nine hex digits give "". "0X1F" or "42" pass through
        /// unchanged because the prefix match is case-sensitive. A null value throws.
        /// </summary>
        private string Hex2Int(string value)
        {
            if (value.StartsWith("0x"))
            {
                int num;
                if(!Int32.TryParse(value.Substring(2),System.Globalization.NumberStyles.AllowHexSpecifier,
                    System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out num))
                {
                    return "";
                }
                return num.ToString();
            }
            else
            {
                return value;
            }
        }

    }
}
