/*
 * Reads a binary container, either from a file path or a byte array, into a CCFileManager and
 * exposes its contents as lazily built, per-section views. The outer constructor parses the bytes
 * once; the Resources, Application, VersionCVS, Commissioning and Firmware properties each build
 * their view from the shared manager on first read and then keep it. Each section view copies the
 * blocks of its container code into a BlocksInfo. It then decodes individual blocks by code and
 * subcode only when one of its own properties is read. Missing blocks generally surface as null
 * values rather than exceptions, while decoding errors inside block parsers are left to propagate
 * except where caught below.
 */
using Zalmerio.CCFile;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Targeting;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>
    /// Entry point for inspecting a container; construction parses the bytes, and every section
    /// view is created on demand from the same manager.
    /// </summary>
    public class ContainerFileInfo
    {
        #region Inner classes
        /// <summary>
        /// Groups the image, generic resource, language and font subcontainers, each filtered out
        /// of the manager once at construction time.
        /// </summary>
        public class ResourcesBlockInfo
        {
            private CCFileManager manager;
            private BlocksInfo images;
            private BlocksInfo files;
            private BlocksInfo langs;
            private BlocksInfo fonts;

            private int? count;
            private long? size;

            public BlocksInfo Images => images;
            public BlocksInfo Files => files;
            public BlocksInfo Langs => langs;
            public BlocksInfo Fonts => fonts;

            /// <summary>
            /// Sums the four subcontainer block counts on first read and caches the total, for
            /// example 3 images, 5 files, 2 languages and 1 font give 11.
            /// </summary>
            public int Count
            {
                get
                {
                    if (!count.HasValue)
                        count = images.Count +
                                files.Count +
                                langs.Count +
                                fonts.Count;
                    return (int)count;
                }
            }
            /// <summary>
            /// Adds up the byte sizes of the four subcontainers once and caches the result; later
            /// changes to the manager are not reflected.
            /// </summary>
            public long Size
            {
                get
                {
                    if (!size.HasValue)
                    {
                        size = images.Size +
                               files.Size +
                               langs.Size +
                               fonts.Size;
                    }
                    return (long)size;
                }
            }

            /// <summary>
            /// Keeps the manager and snapshots the blocks of each subcontainer code, so the four
            /// BlocksInfo instances are fixed from here on.
            /// </summary>
            public ResourcesBlockInfo(CCFileManager manager)
            {
                this.manager = manager;
                images = new BlocksInfo(manager.GetBlocks((short)CodeSubcontainer.imgContainer));
                files = new BlocksInfo(manager.GetBlocks((short)CodeSubcontainer.resContainer));
                langs = new BlocksInfo(manager.GetBlocks((short)CodeSubcontainer.langContainer));
                fonts = new BlocksInfo(manager.GetBlocks((short)CodeSubcontainer.fontContainer));
            }
        }
        /// <summary>
        /// Shared base for sections that are a single container code: the constructor captures that
        /// code's blocks, and Count and Size are cached from them on first use.
        /// </summary>
        public abstract class BaseInfo
        {
            private CCFileManager manager;
            private BlocksInfo blocks;

            private int? count;
            private long? size;

            public BlocksInfo Blocks => blocks;
            public int Count
            {
                get
                {
                    if (!count.HasValue)
                        count = blocks.Count; 
                    return (int)count;
                }
            }
            public long Size
            {
                get
                {
                    if (!size.HasValue)
                        size = blocks.Size;
                    return (long)size;
                }
            }
            /// <summary>
            /// The code selects which blocks of the manager this section sees; derived views then
            /// search only this subset by code and subcode.
            /// </summary>
            public BaseInfo(CCFileManager manager, short code)
            {
                this.manager = manager;
                blocks = new BlocksInfo(manager.GetBlocks(code));
            }
        }
        /// <summary>
        /// Decodes the application section into project data, table sizes, metadata, device
        /// identity and the matching target description, each parsed only when first read.
        /// </summary>
        public class ApplicationBlockInfo : BaseInfo
        {
            private ProjectInfo? project;
            private int? persistenceTableSize;
            private int? retentionBlockSize;
            private BinaryAppMeta metadati;
            private BinaryDeviceInfo deviceInfo;
            private TargetInfo targetInfo;
            
            /// <summary>
            /// Parses the project block on first access and caches it; when the block is missing
            /// the value stays null, so every later read repeats the lookup.
            /// </summary>
            public ProjectInfo? Project
            {
                get
                {
                    if (!project.HasValue)
                    {
                        var blockProject = Blocks.GetBlock((short)CodeContainer.application, (short)CodeSubApplication.projectFileBlock);
                        if (blockProject != null)
                            project = new ProjectInfo(blockProject.Data);
                    }
                    return project;
                }
            }
            /// <summary>
            /// Reports the raw byte length of the persistence block rather than decoding it; null
            /// when that block is absent.
            /// </summary>
            public int? PersistenceTableSize
            {
                get
                {
                    if (!persistenceTableSize.HasValue)
                    {
                        var blockPersist = Blocks.GetBlock((short)CodeContainer.application, (short)CodeSubApplication.persistenceBlock);
                        if (blockPersist != null)
                            persistenceTableSize = blockPersist.Data.Length;
                    }
                    return persistenceTableSize;
                }
            }
            /// <summary>
            /// Same pattern as the persistence size: the retention block's data length, or null
            /// without the block.
            /// </summary>
            public int? RetentionBlockSize
            {
                get
                {
                    if (!retentionBlockSize.HasValue)
                    {
                        var block = Blocks.GetBlock((short)CodeContainer.application, (short)CodeSubApplication.retentionBlock);
                        if (block != null)
                            retentionBlockSize = block.Data.Length;
                    }
                    return retentionBlockSize;
                }
            }
            /// <summary>
            /// Builds BinaryAppMeta from the metadata block's bytes on first read; stays null, and
            /// is looked up again, while the block is missing.
            /// </summary>
            public BinaryAppMeta Metadati
            {
                get
                {
                    if (metadati == null)
                    {
                        var blockMeta = Blocks.GetBlock((short)CodeContainer.application, (short)CodeSubApplication.metadati);
                        if (blockMeta != null)
                            metadati = new BinaryAppMeta(blockMeta.Data);
                    }
                    return metadati;
                }
            }
            /// <summary>
            /// Device identity decoded from its own block; TargetInfo depends on it, so a missing
            /// device block also leaves TargetInfo null.
            /// </summary>
            public BinaryDeviceInfo DeviceInfo
            {
                get
                {
                    if (deviceInfo == null)
                    {
                        var blockInfo = Blocks.GetBlock((short)CodeContainer.application, (short)CodeSubApplication.deviceInfo);
                        if (blockInfo != null)
                            deviceInfo = new BinaryDeviceInfo(blockInfo.Data);
                    }
                    return deviceInfo;
                }
            }
            /// <summary>
            /// Resolves the target description from the device family and device identifiers
            /// through TargetsInfoManager, reading DeviceInfo first so the device block is decoded
            /// if needed.
            /// </summary>
            public TargetInfo TargetInfo
            {
                get
                {
                    if (targetInfo == null && DeviceInfo != null)
                    {
                        targetInfo = TargetsInfoManager.GetTargetInfo((int)DeviceInfo.FamilyId, (int)DeviceInfo.DeviceId);
                    }
                    return targetInfo;
                }
            }

            public ApplicationBlockInfo(CCFileManager manager) : base(manager, (short)CodeContainer.application) { }
        }
        /// <summary>
        /// Decodes the version-control section: byte 0 of the Version block holds the tool type,
        /// byte 1 the modified flag, and the revision starts at offset 2.
        /// </summary>
        public class VersionCVSBlockInfo : BaseInfo
        {
            private TypeCVS versionCVS;
            private string versionIDE;
            private string revisionCVS;

            /// <summary>
            /// Casts the first byte of the Version block to TypeCVS; the value read is returned
            /// directly and not stored in the field, so each call reads the block again.
            /// </summary>
            public TypeCVS VersionCVS
            {
                get
                {
                    if (versionCVS == TypeCVS.CvsUndefined)
                    {
                        var block = Blocks.GetBlock((short)CodeContainer.cvsVersionInfo, (short)CodeSubversionCVS.Version);
                        if (block != null)
                        {
                            // An empty data array makes the index throw, which is caught and
                            // reported as CvsUndefined.
                            try { return (TypeCVS)block.Data[0]; }
                            catch { return TypeCVS.CvsUndefined; }
                        }
                    }
                    return versionCVS;
                }
            }
            /// <summary>
            /// True only when byte 1 of the Version block equals exactly 1; any other value, or no
            /// block, gives false.
            /// </summary>
            public bool ModifiedSource
            {
                get
                {
                    var block = Blocks.GetBlock((short)CodeContainer.cvsVersionInfo, (short)CodeSubversionCVS.Version);
                    if (block != null)
                    {
                        if (block.Data[1] != 1)
                            return false;
                        return true;
                    }
                    return false;
                }
            }
            public string VersionIDE
            {
                get
                {
                    if (versionIDE == null)
                    {
                        var blockIDE = Blocks.GetBlock((short)CodeContainer.cvsVersionInfo, (short)CodeSubversionCVS.VersionIDE);
                        if (blockIDE != null)
                            versionIDE = BitConverter.ToInt16(blockIDE.Data, 0).ToString() + "." +
                                         BitConverter.ToInt16(blockIDE.Data, 2).ToString() + "." +
                                         BitConverter.ToInt32(blockIDE.Data, 4).ToString() + "." +
                                         BitConverter.ToInt32(blockIDE.Data, 8).ToString();
                    }
                    return versionIDE;
                }
            }
            /// <summary>
            /// Interpretation of the bytes after offset 2 depends on VersionCVS; other tool types
            /// leave the value null, and it is then recomputed on every read.
            /// </summary>
            public string RevisionCVS
            {
                get
                {
                    if (revisionCVS == null)
                    {
                        var block = Blocks.GetBlock((short)CodeContainer.cvsVersionInfo, (short)CodeSubversionCVS.Version);
                        if (block != null)
                        {
                            switch (VersionCVS)
                            {
                                // For this tool the revision is a 32-bit integer at offset 2 shown
                                // in decimal, for example 1500.
                                case TypeCVS.CvsTortoise:
                                    {
                                        revisionCVS = BitConverter.ToInt32(block.Data, 2).ToString();
                                        break;
                                    }
                                case TypeCVS.CvsSubversion:
                                case TypeCVS.CvsTortoiseSubversion:
                                    {
                                        // For these tools every byte from offset 2 to the end is
                                        // written as hex and the dashes removed, so bytes 0A 1B 2C
                                        // give "0A1B2C".
                                        revisionCVS = BitConverter.ToString(block.Data, 2);
                                        revisionCVS = revisionCVS.Replace("-", "");
                                        break;
                                    }                                
                            }
                        }
                    }
                    return revisionCVS;
                }
            }

            public VersionCVSBlockInfo(CCFileManager manager) : base(manager, (short)CodeContainer.cvsVersionInfo) { }
        }
        /// <summary>
        /// Exposes the commissioning section through extended views that each decompress and parse
        /// one subblock on first access, plus a set of stored CRC values.
        /// </summary>
        public class CommissioningBlockInfo : BaseInfo
        {
            #region Inner classes
            /// <summary>
            /// Size is the stored block length and DecompressedSize the length after decompression;
            /// both stay 0 when the block is missing or cannot be decoded.
            /// </summary>
            public class InfoExtended
            {
                public long Size;
                public long DecompressedSize;
            }
            public class CommissioningInfoExtended : InfoExtended
            {
                public CommissioningInfo CommissioningInfo;
                /// <summary>
                /// Decompresses the info block and loads CommissioningInfo from it; on a missing or
                /// undecodable block the object exists but CommissioningInfo is null.
                /// </summary>
                public CommissioningInfoExtended(BlocksInfo blocks)
                {
                    var block = blocks.GetBlock((short)CodeContainer.commissioning, (short)CodeSubcommissioning.commissioningInfo);
                    if (block != null)
                    {
                        var data = CompressionHeader.Decompress(block.Data);
                        if (data != null && block.Data.Length > 0)
                        {
                            CommissioningInfo = CommissioningInfo.Load(data);
                            DecompressedSize = data.Length;
                            Size = block.Data.Length;
                        }
                    }
                }
            }
            public class ProfilesExtended : InfoExtended
            {
                public List<ProfileData> Profiles = new List<ProfileData>();
                /// <summary>
                /// The block is a compressed tar archive; each archived file is loaded as a secured
                /// profile, in archive order.
                /// </summary>
                public ProfilesExtended(BlocksInfo blocks)
                {
                    var block = blocks.GetBlock((short)CodeContainer.commissioning, (short)CodeSubcommissioning.profileFiles);
                    if (block != null)
                    {
                        // Extract returns null for an undecodable block, in which case Profiles
                        // stays an empty list and both sizes stay 0.
                        var files = Extract(block, out int uncompressedSize);
                        if (files != null)
                        {
                            foreach (var file in files)
                                Profiles.Add(SecuredData<ProfileData>.Load(file.Content));

                            DecompressedSize = uncompressedSize;
                            Size = block.Data.Length;
                        }
                    }
                }
            }
            public class LangsExtended : InfoExtended
            {
                public List<LanguageData> Langs = new List<LanguageData>();
                /// <summary>
                /// Same archive layout as profiles, but each entry is loaded directly as
                /// LanguageData without the secured wrapper.
                /// </summary>
                public LangsExtended(BlocksInfo blocks)
                {
                    var block = blocks.GetBlock((short)CodeContainer.commissioning, (short)CodeSubcommissioning.langFiles);
                    if (block != null)
                    {
                        var files = Extract(block, out int uncompressedSize);
                        if (files != null)
                        {
                            foreach (var file in files)
                                Langs.Add(LanguageData.Load(file.Content));

                            DecompressedSize = uncompressedSize;
                            Size = block.Data.Length;
                        }
                    }
                }
            }
            public class BinConfigsExtended : InfoExtended
            {
                public List<KeyValuePair<string, bool>> Configurations = new List<KeyValuePair<string, bool>>();
                /// <summary>
                /// Binary configurations are not decompressed here: only the embedded configuration
                /// names with their flag are kept, and both sizes equal the raw block length.
                /// </summary>
                public BinConfigsExtended(BlocksInfo blocks)
                {
                    var block = blocks.GetBlock((short)CodeContainer.commissioning, (short)CodeSubcommissioning.binCfg);
                    if (block != null)
                    {
                        // A null result leaves Configurations empty and the sizes at 0.
                        var ds = BinaryConfig.GetEmbeddedConfigurationsNames(block.Data, out uint headerKey);
                        if (ds != null)
                        {
                            Configurations = ds.ToList();
                            DecompressedSize = block.Data.Length;
                            Size = block.Data.Length;
                        }
                    }
                }
            }
            public class TextConfigsExtended : InfoExtended
            {
                public List<ConfigurationData> Configurations = new List<ConfigurationData>();
                /// <summary>
                /// Text configuration files come from a compressed tar archive and are loaded as
                /// secured configuration data, one per archived file.
                /// </summary>
                public TextConfigsExtended(BlocksInfo blocks)
                {
                    var block = blocks.GetBlock((short)CodeContainer.commissioning, (short)CodeSubcommissioning.cfgFiles);
                    if (block != null)
                    {
                        var files = Extract(block, out int uncompressedSize);
                        if (files != null)
                        {
                            foreach (var file in files)
                                Configurations.Add(SecuredData<ConfigurationData>.Load(file.Content));

                            DecompressedSize = uncompressedSize;
                            Size = block.Data.Length;
                        }
                    }
                }
            }
            /// <summary>
            /// Collects the stored checksum of each commissioning part; all six are read eagerly in
            /// the constructor, each null when its block is absent.
            /// </summary>
            public class CRCs
            {
                public uint? Stc;
                public uint? Profiles;
                public uint? BinCfgs;
                public uint? TxtCfgs;
                public uint? Langs;
                public uint? Nfc;

                private BlocksInfo blocks;

                public CRCs(BlocksInfo blocks)
                {
                    this.blocks = blocks;
                    Stc = GetCrc((short)CodeSubcommissioning.stc);
                    Profiles = GetCrc((short)CodeSubcommissioning.profileFilesCrc);
                    BinCfgs = GetCrc((short)CodeSubcommissioning.binCfgCrc);
                    TxtCfgs = GetCrc((short)CodeSubcommissioning.cfgFilesCrc);
                    Langs = GetCrc((short)CodeSubcommissioning.langFilesCrc);
                    Nfc = GetCrc((short)CodeSubcommissioning.nfc);
                }
                /// <summary>
                /// Reads the first four bytes of the commissioning block with the given subcode as
                /// an unsigned 32-bit value; the block must hold at least four bytes.
                /// </summary>
                private uint? GetCrc(short subcode)
                {
                    var block = blocks.GetBlock((short)CodeContainer.commissioning, subcode);
                    if (block == null)
                        return null;
                    return BitConverter.ToUInt32(block.Data, 0);
                }
            }
            #endregion

            /// <summary>
            /// Stored as the base type and cast back in the accessors below; each is created once
            /// and reused.
            /// </summary>
            private InfoExtended commissioningInfoEx;
            private InfoExtended profilesEx;
            private InfoExtended langsEx;
            private InfoExtended binCfgsEx;
            private InfoExtended txtCfgsEx;
            private CRCs crcs;


            /// <summary>
            /// Each accessor builds its view from this section's blocks on first use, so the
            /// decompression cost is paid only for the parts actually read.
            /// </summary>
            public CommissioningInfoExtended CommissioningInfoEx => (CommissioningInfoExtended)(commissioningInfoEx ?? (commissioningInfoEx = new CommissioningInfoExtended(Blocks)));
            public ProfilesExtended ProfilesEx => (ProfilesExtended)(profilesEx ?? (profilesEx = new ProfilesExtended(Blocks)));
            public LangsExtended LangsEx => (LangsExtended)(langsEx ?? (langsEx = new LangsExtended(Blocks)));
            public BinConfigsExtended BinCfgsEx => (BinConfigsExtended)(binCfgsEx ?? (binCfgsEx = new BinConfigsExtended(Blocks)));
            public TextConfigsExtended TxtCfgsEx => (TextConfigsExtended)(txtCfgsEx ?? (txtCfgsEx = new TextConfigsExtended(Blocks)));
            public CRCs Crcs => (CRCs)(crcs ?? (crcs = new CRCs(Blocks)));

            public CommissioningBlockInfo(CCFileManager manager) : base(manager, (short)CodeContainer.commissioning) { }

            /// <summary>
            /// Decompresses a block and opens it as a tar archive, reporting the decompressed
            /// length through uncompressedSize. When decompression yields null or the block is
            /// empty, it returns null and reports 0.
            /// </summary>
            protected static IEnumerable<TarFile> Extract(CCBlock block, out int uncompressedSize)
            {
                uncompressedSize = 0;
                var profileFilesDat = CompressionHeader.Decompress(block.Data);
                if (profileFilesDat != null && block.Data.Length > 0)
                {
                    uncompressedSize = profileFilesDat.Length;
                    return new TarArchive(profileFilesDat).Files;
                }
                return null;
            }
        }
        /// <summary>
        /// Describes the main firmware and the bootloader; unlike the other sections it queries the
        /// manager directly instead of a BlocksInfo snapshot.
        /// </summary>
        public class FirmwareBlockInfo
        {
            public class BinaryFileInfoEx
            {
                public BinaryFileInfo Info;
                public long Size;
                public string Version;
                public bool IsReference;
                /// <summary>
                /// A reference block carries only a four-byte version number, so Info stays null
                /// and Size is 4; a full image is parsed for its header and Size is its whole
                /// length. A null block leaves every field at its default.
                /// </summary>
                public BinaryFileInfoEx(CCBlock block, bool isRif)
                {
                    IsReference = isRif;

                    if (block != null)
                    {
                        if (isRif)
                        {                            
                            Info = null;
                            Size = 4;
                            Version = BinaryFileInfo.FormatVersion((int)BitConverter.ToUInt32(block.Data, 0));
                        }
                        else
                        {
                            Info = new BinaryFileInfo(block.Data);
                            Size = block.Data.Length;
                            Version = BinaryFileInfo.FormatVersion(Info.Version);
                        }
                    }
                }
            }
            private CCFileManager manager;
            private BinaryFileInfoEx firmware;
            private BinaryFileInfoEx bootloader;

            public BinaryFileInfoEx Firmware => firmware ?? (firmware = Get(BinaryType.Main));
            public BinaryFileInfoEx Bootloader => bootloader ?? (bootloader = Get(BinaryType.BootLoader));

            /// <summary>
            /// Sum of both binaries' sizes, counting a missing one as 0; reading it triggers the
            /// lookup of both.
            /// </summary>
            public long Size => (Firmware?.Size ?? 0) + (Bootloader?.Size ?? 0);
            
            public FirmwareBlockInfo(CCFileManager manager)
            {
                this.manager = manager;
            }

            /// <summary>
            /// Chooses the data and reference codes for the requested binary type and returns null
            /// for any other type.
            /// </summary>
            private BinaryFileInfoEx Get(BinaryType fwType)
            {
                CCBlock block = null;
                var isRif = false;
                var subcodeDat = (short)FirmwareSubcode.code;
                var subcodeRif = (short)FirmwareSubcode.rif;
                switch (fwType)
                {
                    case BinaryType.Main:
                        subcodeDat = (short)FirmwareSubcode.code;
                        subcodeRif = (short)FirmwareSubcode.rif;
                        break;
                    case BinaryType.BootLoader:
                        subcodeDat = (short)FirmwareSubcode.bootLoader;
                        subcodeRif = (short)FirmwareSubcode.bootRif;
                        break;
                    default:
                        return null;
                }
                // Prefers the full binary: the first block carrying the data code.
                block = manager.GetBlocks(subcodeDat).FirstOrDefault();
                if (block == null)
                {
                    // Falls back to the version block under the reference code and marks the
                    // result as a reference; with neither block present the result is null.
                    block = manager.GetBlock(subcodeRif, (short)SubCodeContainer.version);
                    if (block == null)
                        return null;
                    isRif = true;
                }

                return new BinaryFileInfoEx(block, isRif);
            }
        }
        /// <summary>
        /// Immutable view over an array of blocks with cached count, total size and lookups by code
        /// or by code and subcode.
        /// </summary>
        public class BlocksInfo
        {
            private CCBlock[] blocks;

            private int? count;
            private long? size;

            /// <summary>
            /// Caches the array length on first read.
            /// </summary>
            public int Count
            {
                get
                {
                    if (!count.HasValue)
                        count = blocks?.Length;
                    return (int)count;
                }
            }
            /// <summary>
            /// Caches the sum of every block's Length on first read, for example blocks of 100, 250
            /// and 4 bytes give 354.
            /// </summary>
            public long Size
            {
                get
                {
                    if (!size.HasValue)
                        size = blocks?.Sum(b => b.Length);
                    return (long)size;
                }
            }

            public BlocksInfo(CCBlock[] blocks)
            {
                this.blocks = blocks;
            }

            /// <summary>
            /// Returns every block with the given code in array order, or an empty array when none
            /// match.
            /// </summary>
            public CCBlock[] GetBlocks(short code)
            {
                return blocks.Where(b => b.Code == code).ToArray();
            }
            /// <summary>
            /// When several blocks share the code and subcode, the first in array order wins; null
            /// when none match.
            /// </summary>
            public CCBlock GetBlock(short code, short subcode)
            {
                return blocks.Where(b => b.Code == code && b.Subcode == subcode).FirstOrDefault();
            }
        }
        #endregion
        
        private CCFileManager manager;
        /// <summary>
        /// Set only after the manager has parsed the bytes without an exception.
        /// </summary>
        private bool isValid;

        private ResourcesBlockInfo resources;
        private ApplicationBlockInfo application;
        private VersionCVSBlockInfo versionCVS;
        private CommissioningBlockInfo commissioning;
        private FirmwareBlockInfo firmware;

        private long size;
        private ushort crc16;

        public bool IsValid => isValid;
        public ResourcesBlockInfo Resources => resources ?? (resources = new ResourcesBlockInfo(manager));
        public ApplicationBlockInfo Application => application ?? (application = new ApplicationBlockInfo(manager));
        public VersionCVSBlockInfo VersionCVS => versionCVS ?? (versionCVS = new VersionCVSBlockInfo(manager));
        public CommissioningBlockInfo Commissioning => commissioning ?? (commissioning = new CommissioningBlockInfo(manager));
        public FirmwareBlockInfo Firmware => firmware ?? (firmware = new FirmwareBlockInfo(manager));
        public long Size => size;
        public VerifyMode VerifyMode => manager.Verify;
        public ushort Crc16 => crc16;

        public ContainerFileInfo(string containerFilename) : 
            this(File.Exists(containerFilename) ? File.ReadAllBytes(containerFilename) : null) { }
        /// <summary>
        /// On a null array the object keeps its defaults: no manager, IsValid false, Size 0 and
        /// Crc16 0. The path constructor reaches this case when the file does not exist.
        /// </summary>
        public ContainerFileInfo(byte[] container)
        {
            if (container == null)
                return;

            this.manager = new CCFileManager();
            // Any parse exception is swallowed; the manager is then kept but IsValid remains false
            // and Size and Crc16 stay 0.
            try
            {
                manager.ReadBytes(container);
            }
            catch { return; }

            isValid = true;
            size = container.Length;
            // In container CRC mode the checksum is the last two bytes of the raw array, read as
            // an unsigned 16-bit value; in other modes it is reported as 0.
            if (manager.Verify == VerifyMode.VerifyCRCContainer)
                crc16 = BitConverter.ToUInt16(container, container.Length - 2);
            else
                crc16 = 0;
        }
    }
}
