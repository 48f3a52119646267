// Stand-in for the controller's bootloader, written from the frames of Mobile/Modbus/*Request.cs and
// *Response.cs: [function code][command][data], answered with the same function code and command.
// The function code is fixed by BootLoaderManager alone, so in boot mode every
// function code but 17 is taken as a bootloader frame; command 0 (remain in bootload) enters boot mode,
// command 12 (reset) leaves it. Data segments are kept per selected area (unsent bytes read as 0xFF), and
// the read-back and CRC commands work on what was received.
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Communication;
using ObvaVex.Utils;

namespace Controller
{
    /// <summary>
    /// Boot mode and the bootloader commands
    /// </summary>
    public class BootLoader
    {
        private const ushort MaxSegment = 128;

        // Area, then the data segments by starting address
        private readonly Dictionary<ushort, SortedDictionary<uint, byte[]>> areas = new Dictionary<ushort, SortedDictionary<uint, byte[]>>();
        private ushort area;
        private byte[] cryptKey = new byte[0];

        public bool Active { get; private set; }

        public BootLoader(bool active)
        {
            Active = active;
        }

        public byte[] Handle(byte[] pdu)
        {
            byte command = pdu[1];
            var reply = new List<byte> { pdu[0], command };
            if (!areas.ContainsKey(area))
            {
                areas[area] = new SortedDictionary<uint, byte[]>();
            }
            var segments = areas[area];
            switch (command)
            {
                case 0:     // remain in bootload
                    Active = true;
                    break;
                case 2:     // select the area
                    area = BigEndianBytesConverter.ToUInt16(pdu, 2);
                    reply.AddRange(pdu.Skip(2).Take(2));
                    break;
                case 3:     // protocol capability: baud rate, data length, parity, reboot at the end, max bytes per frame
                    reply.AddRange(BigEndianBytesConverter.GetBytes((ushort)19200));
                    reply.AddRange(new byte[] { 8, 0, 1 });
                    reply.AddRange(BigEndianBytesConverter.GetBytes(MaxSegment));
                    break;
                case 4:     // request to send: the area is cleared; no wait time
                    segments.Clear();
                    reply.AddRange(new byte[4]);
                    break;
                case 5:     // CRC of the area
                    var crc = Checksum((CRCAreaType)pdu[2], Image(segments, out _));
                    reply.Add((byte)crc.Length);
                    reply.AddRange(crc);
                    break;
                case 6:     // data segment: address, count, data; answered with address, count, no wait time
                    segments[BigEndianBytesConverter.ToUInt32(pdu, 2)] = pdu.Skip(7).Take(pdu[6]).ToArray();
                    reply.AddRange(pdu.Skip(2).Take(5));
                    reply.AddRange(new byte[4]);
                    break;
                case 7:     // control check: no wait time
                    reply.AddRange(new byte[4]);
                    break;
                case 8:     // read back: address, count, data
                    uint address = BigEndianBytesConverter.ToUInt32(pdu, 2);
                    var image = Image(segments, out uint start);
                    reply.AddRange(pdu.Skip(2).Take(6));
                    reply.AddRange(Enumerable.Range(0, BigEndianBytesConverter.ToUInt16(pdu, 6))
                        .Select(i => address + i - start < image.Length ? image[address + i - start] : (byte)0xFF));
                    break;
                case 9:     // crypt key: its length, then the key reversed, answered the same way
                    cryptKey = pdu.Skip(3).Take(pdu[2]).ToArray();
                    reply.Add((byte)cryptKey.Length);
                    reply.AddRange(cryptKey);
                    break;
                case 11:    // release of the area
                    reply.AddRange(pdu.Skip(2).Take(2));
                    reply.AddRange(BigEndianBytesConverter.GetBytes((uint)ModbusSlave.FwRelease));
                    break;
                case 12:    // reset: leave boot mode
                    Active = false;
                    break;
                case 15:    // stop data
                    break;
                case 17:    // signature: the serial, sent reversed
                    reply.Add(8);
                    reply.AddRange(BitConverter.GetBytes(ModbusSlave.Serial));
                    break;
                default:
                    return ModbusSlave.Error(pdu[0], 1);
            }
            return reply.ToArray();
        }

        /// <summary>
        /// The bytes received for an area, from its lowest address to its highest, gaps as 0xFF
        /// </summary>
        private static byte[] Image(SortedDictionary<uint, byte[]> segments, out uint start)
        {
            uint first = start = segments.Keys.FirstOrDefault();
            var image = new byte[segments.Select(item => item.Key + item.Value.Length - first).DefaultIfEmpty(0).Max()];
            image.Fill(0xFF);
            foreach (var segment in segments)
            {
                segment.Value.CopyTo(image, segment.Key - start);
            }
            return image;
        }

        /// <summary>
        /// Checksum or CRC of the kind asked, big-endian
        /// </summary>
        /// <summary>
        /// CRC-16/DNP: reflected polynomial 0xA6BC, start 0, result inverted
        /// </summary>
        private static ushort Crc16Dnp(byte[] data)
        {
            ushort crc = 0;
            foreach (byte item in data)
            {
                crc ^= item;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA6BC) : (ushort)(crc >> 1);
                }
            }
            return (ushort)~crc;
        }

        private static byte[] Checksum(CRCAreaType type, byte[] data)
        {
            long sum = data.Sum(item => (long)item);
            switch (type)
            {
                case CRCAreaType.Checksum8:
                    return new[] { (byte)sum };
                case CRCAreaType.Checksum16:
                    return BigEndianBytesConverter.GetBytes((ushort)sum);
                case CRCAreaType.Checksum32:
                    return BigEndianBytesConverter.GetBytes((uint)sum);
                case CRCAreaType.CRC16Modbus:
                    return BigEndianBytesConverter.GetBytes(CommUtils.Crc16Modbus.Crc16(data.Length, data));
                case CRCAreaType.CRC16CCITT:
                    return BigEndianBytesConverter.GetBytes(Crc16_CCITT.Crc16(data.Length, data));
                case CRCAreaType.CRC16DNP:
                    return BigEndianBytesConverter.GetBytes(Crc16Dnp(data));
                default:
                    return BigEndianBytesConverter.GetBytes(data.GetCrc());
            }
        }
    }
}
