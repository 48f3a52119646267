/*
 * Holds Checksum objects in a string-keyed dictionary that starts empty and can be replaced
 * through the setter.
 */
using System.Collections.Generic;

namespace File2CFHelper.HighLevel.CF
{
    public class Info
    {
        private Dictionary<string, Checksum> checksums;

        public Info()
        {
            checksums = new Dictionary<string, Checksum>();
        }

        public Dictionary<string, Checksum> Checksums
        {
            get { return checksums; }
            set { checksums = value; }
        }
    }
}
