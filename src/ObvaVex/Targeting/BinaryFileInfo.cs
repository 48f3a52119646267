using ObvaVex.Utils;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Information about a binary file
    /// </summary>
    public class BinaryFileInfo
    {
        /// <summary>
        /// Generic OS
        /// </summary>
        public const string OS_GENERIC_PRE_RELEASE = "SmallOss";

        /// <summary>
        /// Generic
        /// </summary>
        public const string OS_NO_ID = "SC.NOID_";

        /// <summary>
        /// Prerelease binaries
        /// </summary>
        public const string OS_UNIVERSE = "esrevinU";

        /// <summary>
        /// Generic
        /// </summary>
        public const string BOOT_GENERIC_PRE_RELEASE = "SmallBot";

        /// <summary>
        /// Generic
        /// </summary>
        public const string BOOT_UNIVERSAL = "BootldrU";

        /// <summary>
        /// Debug CRC
        /// </summary>
        private const ushort DebugCRC = 0xDEAD;

        /// <summary>
        /// File path
        /// </summary>
        private string FilePath;

        /// <summary>
        /// Binary
        /// </summary>
        private byte[] binary;

        /// <summary>
        /// Binary crc
        /// </summary>
        public ushort Crc { get; private set; }

        /// <summary>
        /// Indicates whether the binary has a debug section.
        /// </summary>
        public bool IsDebug { get { return Crc == DebugCRC; } }

        /// <summary>
        /// Binary date
        /// </summary>
        public DateTime Date { get; private set; }

        /// <summary>
        /// Binary length
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Binary version
        /// </summary>
        public int Version { get; private set; }

        /// <summary>
        /// Signature information
        /// </summary>
        public BinarySignatureInfo SignatureInfo { get; private set; }

        /// <summary>
        /// Valid binary
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Validation error
        /// </summary>
        public BinaryFileInfoError Error { get; private set; }

        /// <summary>
        /// Ctor
        /// </summary>
        public BinaryFileInfo() : this(string.Empty)
        {
        }

        /// <summary>
        /// Ctor
        /// 
        /// Binary info is a 24 byte header that appears at the start of the binary file or 1024 bytes after it.
        /// 
        /// From the start of the 24 byte struct to the end:
        /// -A UInt16 crc of the entire file (but not including itself)
        /// -A UInt16 with the days since the date 1/1/1970 (linux epoch)
        /// -An Int32 with the length of the bin file in bytes
        /// -An 8 byte signature for the target the file is designed for
        /// -An 8 byte version string
        /// 
        /// </summary>
        /// <param name="filePath">Parameter information</param>
        public BinaryFileInfo(string filePath)
        {
            var detectedOnOffset0 = false;

            IsValid = false;

            if (string.IsNullOrEmpty(filePath))
            {
                Error = BinaryFileInfoError.NotSelected;
            }
            else if (!File.Exists(filePath))
            {
                Error = BinaryFileInfoError.FileDoesNotExist;
            }
            else
            {
                byte[] data = null;
                Error = BinaryFileInfoError.Ok;
                detectedOnOffset0 = ReadBinary(filePath, 0, out data);
                if (!detectedOnOffset0)
                {
                    Error = BinaryFileInfoError.Ok;
                    detectedOnOffset0 = ReadBinary(filePath, 1024, out data);
                }
                if (detectedOnOffset0 && !IsDebug && data != null)
                {
                    detectedOnOffset0 = (Crc16_CCITT.Crc16(data.Length, data) == Crc);

                    if (!detectedOnOffset0)
                    {
                        Error = BinaryFileInfoError.CrcMismatch;
                    }
                }
            }

            FilePath = filePath;
            IsValid = detectedOnOffset0;
        }

        /// <summary>
        /// Reads binary information from file path
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool ReadBinary(string filePath, int offset, out byte[] data)
        {
            data = null;
            var retVal = false;

            using (var fs = File.OpenRead(filePath))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                var binaryInfo = new byte[24];

                fs.Read(binaryInfo, 0, 24);

                retVal = DecodeHeader(binaryInfo);
                if (!retVal)
                {
                    Error = BinaryFileInfoError.HeaderInvalid;
                }

                //Debug binaries carry the debug crc, so the length is not checked in this case
                if (retVal && !IsDebug)
                {
                    retVal = (fs.Length == Length);

                    if (!retVal)
                    {
                        Error = BinaryFileInfoError.SizeMismatch;
                    }
                }

                // Read the whole binary without the crc field of the header
                if (retVal && !IsDebug)
                {
                    // Read the bytes before the header
                    fs.Seek(0, SeekOrigin.Begin);

                    var part1 = new byte[offset];

                    fs.Read(part1, 0, offset);

                    // Read the bytes after the crc field
                    fs.Seek(offset + 2, SeekOrigin.Begin);
                    var part2Count = (int)(fs.Length - fs.Position);
                    var part2 = new byte[part2Count];
                    fs.Read(part2, 0, part2Count);

                    data = new byte[part1.Length + part2.Length];
                    Buffer.BlockCopy(part1, 0, data, 0, part1.Length);
                    Buffer.BlockCopy(part2, 0, data, offset, part2.Length);
                }
            }

            return retVal;
        }


        /// <summary>
        /// Gets signatures info
        /// </summary>
        /// <param name="binaryInfo"></param>
        private bool DecodeHeader(byte[] binaryInfo)
        {
            Crc = BitConverter.ToUInt16(binaryInfo, 0);
            ushort totalDays = BitConverter.ToUInt16(binaryInfo, 2);
            Date = new DateTime(1970, 1, 1);
            Date = Date.AddDays(totalDays);
            Length = BitConverter.ToInt32(binaryInfo, 4);

            var signature = new byte[8];
            Array.Copy(binaryInfo, 8, signature, 0, 8);
            var signatureString = Encoding.ASCII.GetString(signature, 0, 8);

            var version = new byte[8];
            Array.Copy(binaryInfo, 16, version, 0, 8);
            if (int.TryParse(Encoding.ASCII.GetString(version, 0, 8).TrimStart('v').Replace(".", ""), out var numVer))
            {
                Version = numVer;
            }
            var retVal = DecodeSignature(signatureString, out var signInfo);
            SignatureInfo = signInfo;
            return retVal;
        }

        /// <summary>
        /// Reads signature binary
        /// </summary>
        /// <param name="sign"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool DecodeSignature(string sign, out BinarySignatureInfo info)
        {
            var value = sign.Substring(0, 8);
            var sig = TargetsInfoManager.GetSignature(value, out var desc);

            if (!(sig is null))
            {
                info = new BinarySignatureInfo { Value = value, Description = desc, Type = sig.Type };
                return true;
            }

            info = new BinarySignatureInfo
            {
                Value = value,
                Description = Resources.TargetingStrings.BinaryFileInfoUnknownDevice,
                Type = BinaryType.Unknown
            };

            return false;
        }

        /// <summary>
        /// Gets if the signature is compatible
        /// </summary>
        /// <param name="binInfo"></param>
        /// <returns></returns>
        public bool IsCompatible(BinarySignatureInfo binInfo)
        {
            return IsCompatible(binInfo, SignatureInfo);
        }

        /// <summary>
        /// Gets if the signature is compatible
        /// </summary>
        /// <param name="binInfo"></param>
        /// <returns></returns>
        public static bool IsCompatible(BinarySignatureInfo binInfoA, BinarySignatureInfo binInfoB)
        {
            if (binInfoA.Type != binInfoB.Type)
            {
                return false;
            }

            if (binInfoA.Value == binInfoB.Value)
            {
                return true;
            }

            var sig = TargetsInfoManager.GetSignature(binInfoA.Value, binInfoA.Type);

            if (sig is null)
            {
                return false;
            }

            foreach (var item in sig.Compatibility.Signatures)
            {
                if (item.Sign == binInfoB.Value && item.Type == binInfoB.Type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="bin"></param>
        public BinaryFileInfo(byte[] bin)
        {
            var ret = false;

            ret = DecodeHeader(bin); if (!ret)
            {
                var binWoutHeader = new byte[bin.Length - 1024];
                Buffer.BlockCopy(bin, 1024, binWoutHeader, 0, bin.Length - 1024);
                ret = DecodeHeader(binWoutHeader);

            }

            if (ret)
            {
                binary = bin;
                IsValid = true;
            }
        }

        /// <summary>
        /// Gets binary
        /// </summary>
        /// <returns></returns>
        public bool TryGetBin(out byte[] bin)
        {
            if (IsValid)
            {
                    if (binary != null)
                    {
                        bin = binary;
                        return true;
                    }
                    else if (File.Exists(FilePath))
                    {
                        var file = new FileInfo(FilePath);
                        bin = new byte[file.Length];
                        using (var stream = file.OpenRead())
                        {
                            using (BinaryReader br = new BinaryReader(stream))
                            {
                                br.Read(bin, 0, (int)file.Length);
                                return true;
                            }
                        }
                    }
            }

            bin = new byte[0];
            return false;
        }

        /// <summary>
        /// Validates file
        /// </summary>
        /// <returns></returns>
        public BinaryFileInfoError Validate(BinaryType osOrBoot)
        {
            if (binary != null)
            {
                Error = SignatureInfo.Type == osOrBoot ? BinaryFileInfoError.Ok : BinaryFileInfoError.Invalid;
            }
            else if (FilePath == "")
            {
                Error = BinaryFileInfoError.NotSelected;
            }
            else if (File.Exists(FilePath))
            {
                Error = SignatureInfo.Type == osOrBoot ? BinaryFileInfoError.Ok : BinaryFileInfoError.Invalid;
            }
            else
            {
                Error = BinaryFileInfoError.FileDoesNotExist;
            }

            return Error;
        }

        /// <summary>
        /// Indicates if the signature an the signature compatibilities is same as
        /// the <paramref name="signature"/> provided.
        /// </summary>
        /// <param name="signature"></param>
        /// <returns></returns>
        public bool IsSignCompatible(Signature signature)
        {
            if (signature.Sign == SignatureInfo.Value)
            {
                return true;
            }

            if(signature.Compatibility.Signatures.IndexOf(sign => sign.Sign == SignatureInfo.Value) >= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a formatted version over a int version
        /// </summary>
        /// <param name="ver"></param>
        /// <returns></returns>
        public static string FormatVersion(int ver)
        {
            int major = ver / 10000;
            int minor = (ver - (major * 10000)) / 1000;
            int build = ver - (major * 10000) - (minor * 1000);
            return string.Format("{0}.{1}.{2:000}", major, minor, build);
        }
    }
}
