/*
 * Builds a channel layout table from a TargetInfo's runtime segments and packs part of it into a
 * fixed 26-byte record. Load walks the Input, Output and Memory segments in turn. Each walk starts
 * from offset zero and gives every channel the running sum of Length times Size of the channels
 * before it, storing count, offset and size for the channel types it recognises. GetBytes then
 * writes thirteen of the fields as two-byte values in a fixed order.
 */
namespace ObvaVex.Targeting
{
    using System;

    public class TargetChannelsInfo
    {
        public ushort UCount;
        public ushort UOffset;
        public ushort USize;
        public ushort UOutCount;
        public ushort UOutOffset;
        public ushort UOutSize;
        public ushort UCfgOffset;
        public ushort UCfgSize;
        public ushort UVirtOffset;

        public ushort IdCount;
        public ushort IdOffset;
        public ushort IdSize;
        public ushort IdVirtOffset;

        public ushort NoCount;
        public ushort NoOffset;
        public ushort NoSize;
        public ushort NoCfgOffset;
        public ushort NoCfgSize;

        public ushort YCount;
        public ushort YOffset;
        public ushort YSize;
        public ushort YCfgOffset;
        public ushort YCfgSize;

        /// <summary>
        /// GetSegment results are used without a null check, so the Input, Output and Memory
        /// segments must exist; TargetInfo.Load adds them when the document lacks them.
        /// Unrecognised channel types still advance the offset.
        /// </summary>
        public static TargetChannelsInfo Load(TargetInfo targetInfo)
        {
            TargetChannelsInfo info = new TargetChannelsInfo();

            uint offset;

            offset = 0;

            var inputSegment = targetInfo.Runtime.GetSegment(MemorySegment.Input).Channels;

            // The increment expression runs after the body and before i++, so the offset grows by
            // the current channel. Example: channels of Length 4, Size 2, then Length 3, Size 1,
            // get offsets 0 and 8.
            for (int i = 0; i < inputSegment.Length; offset += inputSegment[i].Length * inputSegment[i].Size, i++)
            {
                var item = inputSegment[i];

                switch (item.Type)
                {
                    case "U_MEM":
                        info.UCount = (ushort)item.Length;
                        // The ushort casts keep only the low 16 bits in an unchecked context, so
                        // an offset of 70000 is stored as 4464.
                        info.UOffset = (ushort)offset;
                        info.USize = (ushort)item.Size;
                        break;

                    case "ID_MEM":
                        // ID_MEM counts are Length times 8, so Length 2 gives 16; NO_MEM in the
                        // output segment follows the same rule.
                        info.IdCount = (ushort)(item.Length * 8);
                        info.IdOffset = (ushort)offset;
                        info.IdSize = (ushort)item.Size;
                        break;
                }
            }

            // Each segment restarts at zero, so offsets are relative to their own segment.
            offset = 0;

            var outputSegment = targetInfo.Runtime.GetSegment(MemorySegment.Output).Channels;

            for (int i = 0; i < outputSegment.Length; offset += outputSegment[i].Length * outputSegment[i].Size, i++)
            {
                var item = outputSegment[i];

                switch (item.Type)
                {
                    case "U_MEM":
                        info.UOutCount = (ushort)item.Length;
                        info.UOutOffset = (ushort)offset;
                        info.UOutSize = (ushort)item.Size;
                        break;

                    case "Y_MEM":
                        info.YCount = (ushort)item.Length;
                        info.YOffset = (ushort)offset;
                        info.YSize = (ushort)item.Size;
                        break;

                    case "NO_MEM":
                        info.NoCount = (ushort)(item.Length * 8);
                        info.NoOffset = (ushort)offset;
                        info.NoSize = (ushort)item.Size;
                        break;
                }
            }

            offset = 0;

            var memorySegment = targetInfo.Runtime.GetSegment(MemorySegment.Memory).Channels;

            for (int i = 0; i < memorySegment.Length; offset += memorySegment[i].Length * memorySegment[i].Size, i++)
            {
                var item = memorySegment[i];

                switch (item.Type)
                {
                    case "U_CONFIG":
                        info.UCount = (ushort)item.Length;
                        info.UCfgOffset = (ushort)offset;
                        info.UCfgSize = (ushort)item.Size;
                        break;

                    case "Y_CONFIG":
                        info.YCount = (ushort)item.Length;
                        info.YCfgOffset = (ushort)offset;
                        info.YCfgSize = (ushort)item.Size;
                        break;

                    case "NO_CONFIG":
                        info.NoCount = (ushort)item.Length;
                        info.NoCfgOffset = (ushort)offset;
                        info.NoCfgSize = (ushort)item.Size;
                        break;

                    // Virtual entries record only their offset; count and size stay as set
                    // earlier.
                    case "U_VIRT":
                        info.UVirtOffset = (ushort)offset;
                        break;

                    case "ID_VIRT":
                        info.IdVirtOffset = (ushort)offset;
                        break;
                }
            }

            return info;
        }

        /// <summary>
        /// Writes 13 ushorts, 26 bytes, in the order U, Id, No, Y. The Size fields, the UOut fields
        /// and the config sizes are not written. BitConverter emits host byte order, which is
        /// little-endian on common platforms.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] Bytes;

            Bytes = new byte[2 * 13];

            // pointer advances by 2 after each field and ends at 26, the array length, so adding a
            // field means growing the array too.
            int pointer = 0;
            System.Array.Copy(BitConverter.GetBytes(UCount), 0, Bytes, pointer, 2);
            pointer += 2;
            System.Array.Copy(BitConverter.GetBytes(UOffset), 0, Bytes, pointer, 2);
            pointer += 2;
            System.Array.Copy(BitConverter.GetBytes(UCfgOffset), 0, Bytes, pointer, 2);
            pointer += 2;
            System.Array.Copy(BitConverter.GetBytes(UVirtOffset), 0, Bytes, pointer, 2);
            pointer += 2;

            System.Array.Copy(BitConverter.GetBytes(IdCount), 0, Bytes, pointer, 2);
            pointer += 2;
            System.Array.Copy(BitConverter.GetBytes(IdOffset), 0, Bytes, pointer, 2);
            pointer += 2;
            System.Array.Copy(BitConverter.GetBytes(IdVirtOffset), 0, Bytes, pointer, 2);
            pointer += 2;

            System.Array.Copy(BitConverter.GetBytes(NoCount), 0, Bytes, pointer, 2);
            pointer += 2;
            System.Array.Copy(BitConverter.GetBytes(NoOffset), 0, Bytes, pointer, 2);
            pointer += 2;
            System.Array.Copy(BitConverter.GetBytes(NoCfgOffset), 0, Bytes, pointer, 2);
            pointer += 2;

            System.Array.Copy(BitConverter.GetBytes(YCount), 0, Bytes, pointer, 2);
            pointer += 2;
            System.Array.Copy(BitConverter.GetBytes(YOffset), 0, Bytes, pointer, 2);
            pointer += 2;
            System.Array.Copy(BitConverter.GetBytes(YCfgOffset), 0, Bytes, pointer, 2);
            pointer += 2;

            return Bytes;
        }
    }
}
