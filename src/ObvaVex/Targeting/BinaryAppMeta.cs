/*
 * Holds an application's version bytes, flags, build time and three short text fields, and
 * converts them to and from a 72-byte little-endian-by-machine block. The byte-array constructor
 * reads fields in exactly the order GetBytes writes them, so the two must change together.
 * EditorVersion is not part of the block and is lost on a round trip. GetFormattedVersion turns
 * the four version bytes into display text.
 */
using System;
using System.Collections.Generic;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Binary application meta
    /// </summary>
    public class BinaryAppMeta
    {
        /// <summary>
        /// String size
        /// </summary>
        public const int StringMaxLength = 20;

        /// <summary>
        /// Application name
        /// </summary>
        public string Name = string.Empty;

        /// <summary>
        /// Version major
        /// </summary>
        public byte VersionMajor;

        /// <summary>
        /// Version minor
        /// </summary>
        public byte VersionMinor;

        /// <summary>
        /// Version build
        /// </summary>
        public byte VersionBuild;

        /// <summary>
        /// Version type
        /// </summary>
        public byte VersionType;

        /// <summary>
        /// BuildDate
        /// </summary>
        public DateTime BuildDate;

        /// <summary>
        /// Author
        /// </summary>
        public string Author = string.Empty;

        /// <summary>
        /// Vendor
        /// </summary>
        public string Vendor = string.Empty;

        /// <summary>
        /// Custom flags
        /// </summary>
        public AppMetaFlags Flags;

        /// <summary>
        /// Editor version
        /// </summary>
        public string EditorVersion = string.Empty;

        /// <summary>
        /// Ctor
        /// </summary>
        public BinaryAppMeta()
        {
            // Local time at construction; serialization keeps only whole seconds, so a round trip
            // drops sub-second precision.
            BuildDate = DateTime.Now;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="data"></param>
        public BinaryAppMeta(byte[] data)
        {
            // Block layout: four version bytes, one flags byte, hour, minute, second, day and
            // month bytes, a two-byte year, then Name, Author and Vendor at 20 bytes each.
            var offset = 0;

            VersionMajor = data[offset]; offset++;
            VersionMinor = data[offset]; offset++;
            VersionBuild = data[offset]; offset++;
            VersionType = data[offset]; offset++;
            Flags = (AppMetaFlags)data[offset];
            offset++;
            var h = data[offset]; offset++;
            var m = data[offset]; offset++;
            var s = data[offset]; offset++;
            var d = data[offset]; offset++;
            var o = data[offset]; offset++;
            // The year is read in BitConverter's machine byte order, matching the write in
            // GetBytes.
            var y = BitConverter.ToUInt16(data, offset); offset += 2;

            // DateTime throws on out-of-range parts, so a block whose month or day bytes are zero
            // fails here.
            BuildDate = new DateTime(y, o, d, h, m, s);
            // Trailing NUL padding is removed, so a name written as "Pump" plus 16 zeros comes
            // back as "Pump".
            Name = System.Text.Encoding.ASCII.GetString(data, offset, StringMaxLength).TrimEnd('\0');
            offset += StringMaxLength;
            Author = System.Text.Encoding.ASCII.GetString(data, offset, StringMaxLength).TrimEnd('\0');
            offset += StringMaxLength;
            Vendor = System.Text.Encoding.ASCII.GetString(data, offset, StringMaxLength).TrimEnd('\0');
            offset += StringMaxLength;
        }

        /// <summary>
        /// Serialize
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            var content = new List<byte>();
            // One 20-byte buffer is reused for all three strings; each field is written in full
            // whatever the string length.
            var buf = new byte[StringMaxLength];

            content.Add(VersionMajor);
            content.Add(VersionMinor);
            content.Add(VersionBuild);
            content.Add(VersionType);
            content.Add((byte)Flags);

            content.Add((byte)BuildDate.Hour);
            content.Add((byte)BuildDate.Minute);
            content.Add((byte)BuildDate.Second);
            content.Add((byte)BuildDate.Day);
            content.Add((byte)BuildDate.Month);
            content.AddRange(BitConverter.GetBytes((ushort)BuildDate.Year));

            // At most 19 characters are copied, so the last byte of each field stays zero and acts
            // as a terminator.
            Array.Copy(System.Text.Encoding.ASCII.GetBytes(Name), buf, Math.Min(19, Name.Length));
            content.AddRange(buf);
            // Clearing keeps leftover bytes of a longer Name from leaking into a shorter Author
            // field.
            Array.Clear(buf, 0, buf.Length);
            Array.Copy(System.Text.Encoding.ASCII.GetBytes(Author), buf, Math.Min(19, Author.Length));
            content.AddRange(buf);
            Array.Clear(buf, 0, buf.Length);
            Array.Copy(System.Text.Encoding.ASCII.GetBytes(Vendor), buf, Math.Min(19, Vendor.Length));
            content.AddRange(buf);

            return content.ToArray();
        }

        /// <summary>
        /// Gets formatted version
        /// </summary>
        /// <returns></returns>
        public string GetFormattedVersion()
        {
            return GetFormattedVersion(VersionMajor, VersionMinor, VersionBuild, VersionType);
        }

        /// <summary>
        /// Gets formatted version
        /// </summary>
        /// <returns></returns>
        public static string GetFormattedVersion(byte major, byte minor, byte build, byte type)
        {
            // A type byte that is not a letter or digit is dropped: 1,2,3,'b' gives "1.2.3.b",
            // while 1,2,3,0 gives "1.2.3." and the TrimEnd leaves "1.2.3".
            var t = char.IsLetterOrDigit((char)type) ? ((char)type).ToString() : string.Empty;
            return $"{major}.{minor}.{build}.{t}".TrimEnd('.');
        }
    }
}
