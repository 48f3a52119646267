/*
 * Wraps a CCFileManager container and treats certain numbered blocks in it as boot, firmware,
 * application, reference and commissioning data. Version lookups and edits go through the private
 * GetBlock and NewBlock maps, and the Contains and Content properties query the same block
 * identifiers directly. AddFwOrBoot validates an image, compares its version with what the packet
 * already holds, and then replaces the block, adds it, or refuses it. ExtractFwBoot moves blocks
 * into a new packet through AddFwOrBoot. A packet whose bytes failed to parse holds a null
 * container, so callers check IsOk before anything else.
 */
using Zalmerio.CCFile;
using System;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public class SmartPacket
    {
        /// <summary>
        /// Null only when the byte-array constructor caught a parse failure; the other members
        /// dereference it without a check.
        /// </summary>
        private readonly CCFileManager smartPacket;

        public SmartPacketBinary Content
        {
            get
            {
                // One flag is ORed in per block found, so a packet with boot and application
                // blocks yields Boot | Application.
                SmartPacketBinary res = SmartPacketBinary.None;

                if (smartPacket.GetBlock(176) != null)
                {
                    res |= SmartPacketBinary.Boot;
                }

                if (smartPacket.GetBlock(5) != null)
                {
                    res |= SmartPacketBinary.Firmware;
                }

                if (smartPacket.GetBlock(953) != null)
                {
                    res |= SmartPacketBinary.Application;
                }

                return res;
            }
        }

        public bool ContainsBoot
        {
            get
            {
                return smartPacket.GetBlock(176) != null;
            }
        }

        public bool ContainsFirmware
        {
            get
            {
                return smartPacket.GetBlock(5) != null;
            }
        }

        public bool ContainsApplication
        {
            get
            {
                return smartPacket.GetBlock(953) != null;
            }
        }

        public bool IsOk
        {
            get
            {
                return smartPacket != null;
            }
        }

        public SmartPacket()
        {
            smartPacket = new CCFileManager();
        }

        /// <summary>
        /// Any exception from ReadBytes is swallowed and leaves the container null, which IsOk
        /// reports as false.
        /// </summary>
        public SmartPacket(byte[] binaryData)
        {
            try
            {
                smartPacket = new CCFileManager();
                smartPacket.ReadBytes(binaryData);
            }
            catch
            {
                smartPacket = null;
            }
        }

        /// <summary>
        /// The file is read before the chained constructor's try block runs, so a missing or
        /// unreadable file throws instead of giving an IsOk of false.
        /// </summary>
        public SmartPacket(string filename)
            : this(System.IO.File.ReadAllBytes(filename))
        {
        }

        /// <summary>
        /// Returns an empty CommissioningInfo, not null, when the block is absent, when
        /// decompression returns null, when the block data is empty, or when any step throws.
        /// </summary>
        public CommissioningInfo TryGetCommissioningInfo()
        {
            CommissioningInfo res = new CommissioningInfo();

            try
            {
                var block = smartPacket.GetBlock(955, 0x0001);

                if (block != null)
                {
                    var uncompressed = CompressionHeader.Decompress(block.Data);

                    if (uncompressed != null && block.Data.Length != 0)
                    {
                        res = CommissioningInfo.Load(uncompressed);
                    }
                }
            }
            catch
            {
            }

            return res;
        }

        /// <summary>
        /// Gives null when the block is missing, or when binType is not exactly Boot or Firmware,
        /// since GetBlock maps no other value, including combined flags.
        /// </summary>
        public BinaryFileInfo TryGetBinaryInfo(SmartPacketBinary binType)
        {
            var block = GetBlock(binType);

            if (block == null)
            {
                return null;
            }

            return new BinaryFileInfo(block.Data);
        }

        public BinaryFileInfo TryGetValidBinInfo(SmartPacketBinary binType)
        {
            var info = TryGetBinaryInfo(binType);

            if (info == null || !info.IsValid)
            {
                return null;
            }

            return info;
        }

        /// <summary>
        /// Present means a valid binary block supplied the version. Reference means only the
        /// reference block exists, and its first four bytes, read as an Int32 in host byte order,
        /// are the version. NotPresent leaves version at 0.
        /// </summary>
        public SmartPacketBinaryStatus TryGetBinVersion(SmartPacketBinary binType, out int version)
        {
            version = 0;

            var info = TryGetValidBinInfo(binType);

            if (info != null)
            {
                version = info.Version;
                return SmartPacketBinaryStatus.Present;
            }
            else
            {
                var block = GetBlock(binType, true);

                if (block != null)
                {
                    // BitConverter.ToInt32 throws when the block holds fewer than four bytes.
                    version = BitConverter.ToInt32(block.Data, 0);
                    return SmartPacketBinaryStatus.Reference;
                }
            }

            return SmartPacketBinaryStatus.NotPresent;
        }

        /// <summary>
        /// Returns false for an invalid image, for a type other than Boot or OS, or when a
        /// reference block names a different version. Example: a packet holding valid firmware
        /// version 3 that is given firmware version 4 has the old block removed and the new one
        /// added; given version 3 again, it returns true and changes nothing.
        /// </summary>
        public bool AddFwOrBoot(byte[] binData)
        {
            var info = new BinaryFileInfo(binData);

            if (!info.IsValid)
            {
                return false;
            }

            SmartPacketBinaryStatus status = SmartPacketBinaryStatus.NotPresent;

            SmartPacketBinary smartPacketBin;
            int version;

            switch (info.SignatureInfo.Type)
            {
                case BinaryType.Boot:
                    smartPacketBin = SmartPacketBinary.Boot;
                    break;

                case BinaryType.OS:
                    smartPacketBin = SmartPacketBinary.Firmware;
                    break;

                default:
                    return false;
            }

            status = TryGetBinVersion(smartPacketBin, out version);

            switch (status)
            {
                case SmartPacketBinaryStatus.Present:
                    if (info.Version == version)
                    {
                        return true;
                    }
                    else
                    {
                        var block = GetBlock(smartPacketBin);
                        // Only the first matching block is removed here; Remove drops all of them.
                        smartPacket.RemoveBlock(block);
                    }
                    break;

                case SmartPacketBinaryStatus.Reference:
                    if (info.Version != version)
                    {
                        return false;
                    }
                    // A matching reference version falls through, and the full image is added next
                    // to the reference block.
                    break;
            }

            smartPacket.AddBlock(NewBlock(smartPacketBin, binData));

            return true;
        }

        /// <summary>
        /// Busca y extrae PF Boot y PF FW. Los elimina de paquete.
        /// </summary>
        /// <returns>Paquete que contiene el PF Boot y/o el PF FW.</returns>
        public SmartPacket ExtractFwBoot(SmartPacketBinary binary)
        {
            // Each block is removed from this packet only after the new packet accepts it, so
            // images that fail validation stay where they were.
            SmartPacket res = new SmartPacket();

            if (binary.HasFlag(SmartPacketBinary.Boot))
            {
                var block = GetBlock(SmartPacketBinary.Boot);

                if (block != null)
                {

                    if (res.AddFwOrBoot(block.Data))
                        smartPacket.RemoveBlock(block);
                }
            }

            if (binary.HasFlag(SmartPacketBinary.Firmware))
            {
                var block = GetBlock(SmartPacketBinary.Firmware);

                if (block != null)
                {

                    if (res.AddFwOrBoot(block.Data))
                        smartPacket.RemoveBlock(block);
                }
            }

            // Null rather than an empty packet when nothing was moved.
            if (res.Content == SmartPacketBinary.None)
            {
                return null;
            }

            return res;
        }

        public void Remove(SmartPacketBinary binType)
        {
            // Loops because the container may hold several blocks of one kind; an unmapped binType
            // ends the loop at once.
            while (true)
            {
                var block = GetBlock(binType);

                if (block == null)
                {
                    break;
                }
                else
                {
                    smartPacket.RemoveBlock(block);
                }
            }
        }


        public string Save(string filename)
        {
            smartPacket.FileName = filename;
            return smartPacket.SaveFile(Zalmerio.CCFile.OutputType.CCF);
        }

        public string TryGetBytes(out byte[] output)
        {
            return smartPacket.Save(out output);
        }

        /// <summary>
        /// Only Boot and Firmware map to identifiers, and AddFwOrBoot passes only those two, so
        /// AddBlock gets no null from it.
        /// </summary>
        private CCBlock NewBlock(SmartPacketBinary binType, byte[] data)
        {
            switch (binType)
            {
                case SmartPacketBinary.Boot:
                    return new CCBlock(176, 0, data);

                case SmartPacketBinary.Firmware:
                    return new CCBlock(5, 0, data);
            }

            return null;
        }

        /// <summary>
        /// With reference set, this looks up the reference block under its own identifier with
        /// second argument 1. 0xB0 here is the same 176 that Content and NewBlock use.
        /// </summary>
        private CCBlock GetBlock(SmartPacketBinary binType, bool reference = false)
        {
            switch (binType)
            {
                case SmartPacketBinary.Boot:
                    if (reference)
                    {
                        return smartPacket.GetBlock(0xB1, 1);
                    }
                    else
                    {
                        return smartPacket.GetBlock(0xB0);
                    }

                case SmartPacketBinary.Firmware:
                    if (reference)
                    {
                        return smartPacket.GetBlock(6, 1);
                    }
                    else
                    {
                        return smartPacket.GetBlock(5);
                    }
            }

            return null;
        }
    }
}
