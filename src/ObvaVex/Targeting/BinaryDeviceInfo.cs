/*
 * Holds a device's family, model and size ids plus two lists of compatible family and device ids,
 * built from a target identity or parsed from a byte block. The block is five 16-bit values (three
 * ids and the two list counts) followed by the family list and then the device list. The
 * byte-array constructor and GetBytes must keep that same order.
 */
using System;
using System.Collections.Generic;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Binary family and device information
    /// </summary>
    public class BinaryDeviceInfo
    {
        /// <summary>
        /// Family id
        /// </summary>
        public ushort FamilyId;

        /// <summary>
        /// Device id
        /// </summary>
        public ushort DeviceId;

        /// <summary>
        /// Devices size id
        /// </summary>
        public ushort DevSizeId;

        /// <summary>
        /// Compatible families ids
        /// </summary>
        public List<ushort> CompatibleFamilyIds = new List<ushort>();

        /// <summary>
        /// Compatible devices ids
        /// </summary>
        public List<ushort> CompatibleDevIds = new List<ushort>();

        /// <summary>
        /// Ctor
        /// </summary>
        public BinaryDeviceInfo(ushort familyId, ushort deviceId, ushort devSizeId)
        {
            FamilyId = familyId;
            DeviceId = deviceId;
            DevSizeId = devSizeId;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="identity"></param>
        public BinaryDeviceInfo(TargetIdentity identity)
        {
            // A missing family or model leaves that id at 0 rather than failing.
            if (identity.Family != null)
            {
                FamilyId = identity.Family.Id;
            }
            if (identity.Model != null)
            {
                DeviceId = identity.Model.Id;
            }
            // Only the first size entry is used; if there are none, DevSizeId stays 0.
            if (identity.Sizes != null && identity.Sizes.Length > 0)
            {
                DevSizeId = identity.Sizes[0].Id;
            }
            // These lists are replaced with fixed one-element contents regardless of the identity.
            CompatibleFamilyIds = new List<ushort> { 0 };
            CompatibleDevIds = new List<ushort> { 1 };
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="data"></param>
        public BinaryDeviceInfo(byte[] data)
        {
            // Both counts are read before either list, because the lists are stored back to back
            // after the fixed ten-byte prefix.
            var offset = 0;
            FamilyId = BitConverter.ToUInt16(data, offset);
            offset += 2;
            DeviceId = BitConverter.ToUInt16(data, offset);
            offset += 2;
            DevSizeId = BitConverter.ToUInt16(data, offset);
            offset += 2;
            var f = BitConverter.ToUInt16(data, offset);
            offset += 2;
            var d = BitConverter.ToUInt16(data, offset);
            offset += 2;
            // The ids are appended to the field initializer's empty lists; with counts 2 and 1 the
            // lists start at byte 10 and the device id sits at byte 14.
            for (var i = 0; i < f; i++)
            {
                CompatibleFamilyIds.Add(BitConverter.ToUInt16(data, offset));
                offset += 2;
            }

            for (var i = 0; i < d; i++)
            {
                CompatibleDevIds.Add(BitConverter.ToUInt16(data, offset));
                offset += 2;
            }
        }

        /// <summary>
        /// Gets binary block
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            var list = new List<byte>();
            list.AddRange(BitConverter.GetBytes(FamilyId));
            list.AddRange(BitConverter.GetBytes(DeviceId));
            list.AddRange(BitConverter.GetBytes(DevSizeId));
            // Counts go out ahead of the ids so the reading constructor knows where the family
            // list ends; the total length is 10 + 2 × (family count + device count).
            list.AddRange(BitConverter.GetBytes((ushort)CompatibleFamilyIds.Count));
            list.AddRange(BitConverter.GetBytes((ushort)CompatibleDevIds.Count));

            foreach (var id in CompatibleFamilyIds)
            {
                list.AddRange(BitConverter.GetBytes(id));
            }

            foreach (var id in CompatibleDevIds)
            {
                list.AddRange(BitConverter.GetBytes(id));
            }

            return list.ToArray();
        }
    }
}
