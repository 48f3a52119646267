/*
 * Parses a fixed-layout NFC header from a byte buffer. NFCHeader.TryLoad cuts the buffer into four
 * consecutive fixed-size slices and hands each one to its own sub-header. It stops at the first
 * sub-header that fails and passes that sub-header's error out. Each slice carries its own
 * trailing checksum. BaseNFCHeader supplies that check and a template: a 2-byte version, then a
 * body parsed by a derived class. GeneralNFCHeader repeats the checksum step itself before
 * decoding a version nibble, two 16-bit fields and three flag bits.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using ObvaVex.Utils;
using System.Collections;
using ObvaVex.Commissioning.Mobile.Resources;

namespace ObvaVex.Commissioning.Mobile.DataModels.NFC
{
    public class NFCHeader
    {
        /// <summary>
        /// The sum of the four sub-header lengths, in the same order that TryLoad consumes them;
        /// TryLoad ignores any bytes past this total.
        /// </summary>
        public static int Size => GeneralNFCHeader.Size + DeviceInfoNFCHeader.Size
            + OEMInfoNFCHeader.Size + StoneNFCHeader.Size;         


        GeneralNFCHeader generalNFCHeader = new GeneralNFCHeader();
        public GeneralNFCHeader GeneralNfcHeader => generalNFCHeader;

        DeviceInfoNFCHeader deviceInfoNFCHeader = new DeviceInfoNFCHeader();
        public DeviceInfoNFCHeader DeviceInfoNfcHeader => deviceInfoNFCHeader;

        OEMInfoNFCHeader oemInfoNfcHeader = new OEMInfoNFCHeader();
        public OEMInfoNFCHeader OEMInfoHeader => oemInfoNfcHeader;

        StoneNFCHeader stoneNFCHeader = new StoneNFCHeader();
        public StoneNFCHeader StoneNfcHeader => stoneNFCHeader;

        /// <summary>
        /// The slices are taken in a fixed order, and offset advances by each sub-header's static
        /// Size. On failure the earlier sub-headers keep the values they loaded and the later ones
        /// stay untouched. On success, error holds whatever the last sub-header call left in it.
        /// </summary>
        public bool TryLoad(byte[] readedBytes, out string error)
        {
            int offset = 0;

            if (!GeneralNfcHeader.TryLoad(readedBytes.Slice(offset, GeneralNFCHeader.Size), out error))
            {
                return false;
            }
            offset += GeneralNFCHeader.Size;

            if (!DeviceInfoNfcHeader.TryLoad(readedBytes.Slice(offset, DeviceInfoNFCHeader.Size), out error))
            {
                return false;
            }
            offset += DeviceInfoNFCHeader.Size;

            if (!OEMInfoHeader.TryLoad(readedBytes.Slice(offset, OEMInfoNFCHeader.Size), out error))
            {
                return false;
            }
            offset += OEMInfoNFCHeader.Size;


            if (!StoneNfcHeader.TryLoad(readedBytes.Slice(offset, StoneNFCHeader.Size), out error))
            {
                return false;
            }
            offset += StoneNFCHeader.Size;

            return true;
        }
    }

    /// <summary>
    /// Layout contract for derived headers: a 2-byte version at the start and a CRC_SIZE-byte
    /// checksum at the end, with the body in between parsed by LoadInternal.
    /// </summary>
    public abstract class BaseNFCHeader
    {
        public const int HEADER_VERSION_SIZE = 2;
        public const int CRC_SIZE = 2;

        public ushort HeaderVersion { get; set; }

        protected abstract bool LoadInternal(byte[] readedBytes, int offset, out string error);

        public bool TryLoad(byte[] readedBytes, out string error)
        {

            // The checksum is checked first, so HeaderVersion and the body are never set from a
            // buffer whose tail checksum does not match.
            if (!HasValidTailCrc(readedBytes))
            {
                error = $"{GetType().Name}: {ApplicaStrings.WrongDataCRC}";
                return false;
            }

            // BitConverter follows the platform byte order; on a little-endian machine the bytes
            // 0x01 0x00 give version 1.
            HeaderVersion = BitConverter.ToUInt16(readedBytes.Take(HEADER_VERSION_SIZE).ToArray(), 0);

            // LoadInternal receives the whole slice, checksum tail included, and starts at offset
            // 2 to skip the version bytes.
            if (!LoadInternal(readedBytes, HEADER_VERSION_SIZE, out error))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The last two bytes are the stored checksum, and everything before them is the checked
        /// data. For example, in a 10-byte buffer crcOffset is 8, so bytes 0–7 are hashed and
        /// compared with bytes 8–9. For a buffer under two bytes crcOffset is negative, so Skip
        /// yields the whole buffer and Take yields nothing.
        /// </summary>
        public static bool HasValidTailCrc(byte[] readedBytes)
        {
            var crcOffset = readedBytes.Length - CRC_SIZE;
            var readCrc = readedBytes.Skip(crcOffset).ToArray();
            var dataToValidate = readedBytes.Take(crcOffset).ToArray();

            return IsValidCrc(readCrc, dataToValidate);
        }

        /// <summary>
        /// SequenceEqual also compares lengths, so the result is true only if the stored bytes and
        /// the computed checksum bytes have the same count and order.
        /// </summary>
        public static bool IsValidCrc(byte[] readCrc, byte[] dataToValidate)
        {
            Crc16 crc16 = new Crc16();
            var calculatedCrc = crc16.ComputeChecksumBytes(dataToValidate, 0);


            return readCrc.SequenceEqual(calculatedCrc);
        }

        /// <summary>
        /// Runs the same Crc16 computation that IsValidCrc compares against. A writer can use it to
        /// produce the checksum bytes that the loaders expect.
        /// </summary>
        public static byte[] CalculateHeaderCrc(byte[] headerData)
        {
            Crc16 crc16 = new Crc16();
            return crc16.ComputeChecksumBytes(headerData, 0);
        }
    }

    public class GeneralNFCHeader
    {
        /// <summary>
        /// 1 + 2 + 2 + 1 + 2 = 8 bytes, in this order: version byte, identifier, payload length,
        /// interaction byte, checksum.
        /// </summary>
        public static int Size => VERSION_SIZE + IDENTIFIER_SIZE + PAYLOAD_LENGHT_SIZE + INTERACTION_SECTION_SIZE + BaseNFCHeader.CRC_SIZE;

        /// <summary>
        /// The shift that moves the version down from the high nibble of the first byte.
        /// </summary>
        const int VERSION_BIT_SIZE = 4;
        const int VERSION_SIZE = 1;
        const int IDENTIFIER_SIZE = 2;
        const int PAYLOAD_LENGHT_SIZE = 2;
        const int INTERACTION_SECTION_SIZE = 1;

        public byte Version { get; private set; }
        public uint Identifier { get; private set; }
        public uint PayloadLenght { get; private set; }
        public bool WrittenFromRF { get; private set; }
        public bool ProcessedByDevice { get; private set; }
        public bool ProcessedError { get; private set; }

        /// <summary>
        /// This class does not derive from BaseNFCHeader, so it repeats the tail checksum check
        /// here. Its version is one byte, not the 2-byte HeaderVersion.
        /// </summary>
        public bool TryLoad(byte[] readedBytes, out string error)
        {
            error = null;

            if (!BaseNFCHeader.HasValidTailCrc(readedBytes))
            {
                error = $"{nameof(GeneralNFCHeader)}: {ApplicaStrings.WrongDataCRC}";
                return false;
            }

            int offset = 0;

            // The low nibble is discarded. For example, 0x35 >> 4 gives version 3.
            Version = (byte)(readedBytes[0] >> VERSION_BIT_SIZE);
            offset += 1;

            // A 16-bit value in platform byte order, widened into a uint, so it never exceeds
            // 65535.
            Identifier = BitConverter.ToUInt16(readedBytes.Slice(offset, IDENTIFIER_SIZE), 0);
            offset += IDENTIFIER_SIZE;

            PayloadLenght = BitConverter.ToUInt16(readedBytes.Slice(offset, PAYLOAD_LENGHT_SIZE), 0);
            offset += PAYLOAD_LENGHT_SIZE;

            // BitArray indexes bit 0 as the least significant bit of the byte. An interaction byte
            // of 0x05 gives WrittenFromRF true, ProcessedByDevice false and ProcessedError true.
            // Bits 3–7 are not read.
            BitArray bits = new BitArray(readedBytes.Slice(offset, INTERACTION_SECTION_SIZE));
            offset++;

            int bitOffset = 0;

            WrittenFromRF = bits[bitOffset];
            bitOffset++;

            ProcessedByDevice = bits[bitOffset];
            bitOffset++;

            ProcessedError = bits[bitOffset];

            return true;
        }


    }
}
