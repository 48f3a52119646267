using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace Zalmerio.CCFile
{
    /// <summary>
    /// Represents a special block of data type - a file block.
    /// </summary>
    public class CCFileBlock : CCBlock
    {
        #region Constants

        // Constants for file block
        /// <summary>
        /// Reserved block code for file blocks.
        /// </summary>
        public const Int16 FileBlockCode = 0x0181;
        /// <summary>
        /// Currently supported file block version.
        /// </summary>
        public const byte FileBlockVersion = 1;
        // Header size is 1+1+1+1+4+4+4+4+2+2+4+4 = 32
        private const Int32 HeaderLength = 32;

        // Constants for NTFS info extra field
        private const Int16 ExtraFieldNTFSInfoCode = 0x0001;
        private const Int16 ExtraFieldNTFSInfoVersion = 0x0001;
        private const Int32 ExtraFieldNTFSInfoLength = 28;

        #endregion

        #region Declarations

        // Variables defining basic content of the file
        private byte[] fileContent;

        // Date/time info (the only contents of an older-format file block)
        // This info is supposed to be in UTC
        private DateTime? fileCreationTime;
        private DateTime? fileLastWriteTime;
        private DateTime? fileLastAccessTime;
        private UInt32 fileShortLastWriteDate;
        private UInt32 fileShortLastWriteTime;
        private FileAttributes? fileAttributes;
        private byte fileShortAttributes;

        // Some content that can be overridden by the user
        private string destFileName;

        #endregion

        #region Properties

        /// <summary>
        /// Destination file name.
        /// </summary>
        public string DestFileName
        {
            get
            {
                return destFileName;
            }
            set
            {
                destFileName = AdjustFileName(value);
            }
        }

        /// <summary>
        /// If set, the "NFTS nfo" (extra field info) will not be included in the generated block.
        /// </summary>
        public bool ExcludeNtfsInfo { get; set; }

        /// <summary>
        /// True is the NTFS attributes are present in the block.
        /// </summary>
        public bool IsNtfsInfoPresent
        {
            get
            {
                return fileCreationTime != null;
            }
        }

        #endregion

        /// <summary>
        /// Creates a block-instance with the given block-code and subcode and the given source file of data.
        /// </summary>
        /// <param name="subcode"></param>
        /// <param name="fileName"></param>
        public CCFileBlock(Int16 subcode, string fileName) : base(FileBlockCode, subcode)
        {
            // Fill in what is needed
            this.FileName = fileName;
            // By default we do not allow any path definition in the filename
            this.DestFileName = Path.GetFileName(this.FileName);

            // Read info about the file
            ReadFile();

            // Prepare data-block content
            ComposeDataBlock();
        }

        /// <summary>
        /// Creates a block instance with the given data buffer.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="subcode"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        public CCFileBlock(Int16 code, Int16 subcode, byte[] buffer, UInt32 offset, int length) : base(code, subcode)
        {
            // Synthesize from a buffer of data      
            ReadFromBuffer(buffer, offset, length);
        }
        
        #region Methods

        /// <summary>
        /// Replaces any Windows-like backslash directory path separators with forward slashes. Also removes only leading/traling whitespace.
        /// </summary>
        public static string AdjustFileName(string fileName)
        {
            return fileName.Replace('\\', '/').Trim();
        }

        /// <summary>
        /// Converts the time/date to a textual represenation (short version).
        /// </summary>
        /// <returns></returns>
        public string ShortDateAndTimeToText()
        {
            return FormatDateAndTime(DecodeDateAndTime(fileShortLastWriteDate, fileShortLastWriteTime));
        }

        /// <summary>
        /// Converts the creation time to a textual representation.
        /// </summary>
        /// <returns></returns>
        public string CreationTimeToText()
        {
            if (IsNtfsInfoPresent)
                return FormatDateAndTime(fileCreationTime.Value);
            else
                return null;
        }

        /// <summary>
        /// Converts the last write time to a textual representation.
        /// </summary>
        /// <returns></returns>
        public string LastWriteTimeToText()
        {
            if (IsNtfsInfoPresent)
                return FormatDateAndTime(fileLastWriteTime.Value);
            else
                return null;
        }

        /// <summary>
        /// Converts the last access time to a string.
        /// </summary>
        /// <returns></returns>
        public string LastAccessTimeToString()
        {
            if (IsNtfsInfoPresent)
                return FormatDateAndTime(fileLastAccessTime.Value);
            else
                return null;
        }

        /// <summary>
        /// Converts the file attributes to a string.
        /// </summary>
        /// <returns></returns>
        public string AttributesToString()
        {
            if (IsNtfsInfoPresent)
            {
                // A bit naive approach, but will do
                StringBuilder result = new StringBuilder();
                foreach (FileAttributes attr in ObvaVex.Utils.EnumUtils.GetValues<FileAttributes>())
                {
                    if ((fileAttributes.Value & attr) == attr)
                    {
                        if (result.Length > 0)
                            result.Append(", ");
                        result.Append(attr);
                    }
                }
                return result.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// Checks whether the block has the given attribute defined.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public bool HasAttribute(FileAttributes attributes)
        {
            return ((fileAttributes & attributes) == attributes);
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Rebuilds the block from the source data source (and fields).
        /// </summary>
        public override void UpdateDataBlock()
        {
            ComposeDataBlock();
        }

        /// <summary>
        /// Saves the block's content to the provided file.
        /// </summary>
        /// <param name="fileName"></param>
        public override void Save(string fileName)
        {
            // Write data to file
            File.WriteAllBytes(fileName, fileContent);

            // Update date/time (and attributes)
            if (IsNtfsInfoPresent)
            {
                // Can be read out
                File.SetCreationTime(fileName, fileCreationTime.Value);
                File.SetLastAccessTime(fileName, fileLastAccessTime.Value);
                File.SetLastWriteTime(fileName, fileLastWriteTime.Value);
                File.SetAttributes(fileName, fileAttributes.Value);
            }
            else
            {
                DateTime dt = DecodeDateAndTime(fileShortLastWriteDate, fileShortLastWriteTime);
                File.SetCreationTime(fileName, dt);
                File.SetLastAccessTime(fileName, dt);
                File.SetLastWriteTime(fileName, dt);

                File.SetAttributes(fileName, DecodeAttributes(fileShortAttributes));
            }
        }


        #endregion

        #region Overriden helper methods

        /// <summary>
        /// Creates a data component for insertion into the block report.
        /// </summary>
        /// <returns></returns>
        protected override string CreateReportDataComponent()
        {
            // Simple approach for now
            string size;
            if (fileContent != null && fileContent.Length > 0)
            {
                string[] unit = { "B", "KB", "MB", "GB", "TB", "PB" };
                int i = Convert.ToInt32(Math.Floor(Math.Log(fileContent.Length, 1024)));
                size = Math.Round(fileContent.Length / Math.Pow(1024, i), 1).ToString(CultureInfo.InvariantCulture) + unit[i];
            }
            else
                size = "0B";
            // Only display destination file name, no path
            return string.Format(CultureInfo.InvariantCulture,  "File '{0}' ({1})", DestFileName, size);
        }

        #endregion

        #region Field converters

        /// <summary>
        /// Encodes (as UTF-8) a given text to an array of bytes, preceded by a BOM only if the text holds non-ASCII characters.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        static byte[] EncodeText(string text)
        {
            // Encode text as UTF-8
            UTF8Encoding encoding = new UTF8Encoding(true);
            byte[] bytes = encoding.GetBytes(text);

            // If the same length -> plain ASCII, no BOM needed
            if (bytes.Length == text.Length)
                return bytes;

            // Otherwise -> prepend preamble (BOM)
            byte[] preamble = encoding.GetPreamble();
            byte[] final = new byte[preamble.Length + bytes.Length];
            Array.Copy(preamble, final, preamble.Length);
            Array.Copy(bytes, 0, final, preamble.Length, bytes.Length);
            return final;
        }

        /// <summary>
        /// Decodes a text entry converted into a string.
        /// </summary>
        /// <param name="bytes">An array containing the bytes.</param>
        /// <param name="offset">The byte offset where the text starts.</param>
        /// <param name="length">Length of the text in bytes.</param>
        static string DecodeText(byte[] bytes, Int32 offset, Int32 length)
        {
            // Read possible BOM to determine encoding
            Encoding encoding;
            int composedOffset = offset;
            int composedLength = length;
            if (length >= 3 && bytes[offset] == 0xEF && bytes[offset + 1] == 0xBB && bytes[offset + 2] == 0xBF)
                encoding = Encoding.UTF8;
            else if (length >= 2 && bytes[offset] == 0xFF && bytes[offset + 1] == 0xFE)
                encoding = Encoding.Unicode;
            else if (length >= 2 && bytes[offset] == 0xFE && bytes[offset + 1] == 0xFF)
                encoding = Encoding.BigEndianUnicode;
            else
                encoding = Encoding.ASCII;
            // Move to actual data begining
            int preambleLength = encoding.GetPreamble().Length;
            composedOffset += preambleLength;
            composedLength -= preambleLength;            
            // Get string
            return encoding.GetString(bytes, composedOffset, composedLength);
        }

        /// <summary>
        /// Encodes date to a dword value in the file header (not in NTFS ext extra field!).
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        static UInt32 EncodeDate(DateTime date)
        {
            return (UInt32) ((date.Year << 16) | (date.Month << 8) | date.Day);
        }

        /// <summary>
        /// Encodes time to a dword value in the file header (not in NTFS extra field!).
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        static UInt32 EncodeTime(DateTime time)
        {
            return (UInt32) ((time.Hour << 24) | (time.Minute << 16) | (time.Second << 8) | time.Millisecond / 10);
        }

        /// <summary>
        /// Decodes dword fields from the header into a date/time.
        /// </summary>
        /// <param name="date"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        static DateTime DecodeDateAndTime(UInt32 date, UInt32 time)
        {
            UInt32 year = (date & 0xFFFF0000) >> 16;
            int month = (int) (date & 0x0000FF00) >> 8;
            int day = (int) (date & 0x000000FF);
            int hour = (int) (time & 0xFF000000) >> 24;
            int minute = (int) (time & 0x00FF0000) >> 16;
            int second = (int) (time & 0x0000FF00) >> 8;
            int millisecond = (int) (time & 0x000000FF);

            return new DateTime((int) year, month, day, hour, minute, second, millisecond * 10);
        }

        /// <summary>
        /// Formats a date-and-time to a textual representation.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        static string FormatDateAndTime(DateTime date)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}   {3:00}:{4:00}:{5:00}.{6:00}", date.Day, date.Month, date.Year, date.Hour, date.Minute, date.Second, date.Millisecond / 10);
        }

        /// <summary>
        /// Encodes file attributes to a single-byte flag.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        static byte EncodeAttributes(FileAttributes attributes)
        {
            // Only ReadOnly and Hidden attributes are important
            byte result = 0;
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                result |= 0x02;
            if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                result |= 0x04;
            return result;
        }

        /// <summary>
        /// Decodes attributes (in flag-form) to an instance of FileAttributes enum.
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        static FileAttributes DecodeAttributes(byte attributes)
        {
            // Directory, ReadOnly and Hidden attributes are important
            FileAttributes result = 0;
            if ((attributes & 0x01) != 0)
                result |= FileAttributes.Directory;
            if ((attributes & 0x02) != 0)
                result |= FileAttributes.ReadOnly;
            if ((attributes & 0x04) != 0)
                result |= FileAttributes.Hidden;
            return result;
        }

        private void ComposeDataBlock()
        {
            // Header first
            byte[] header = CreateHeader();
            // Length of the complete file block
            byte[] result = new byte[header.Length + fileContent.Length];
            // Combine parts together
            Array.Copy(header, result, header.Length);
            Array.Copy(fileContent, 0, result, header.Length, fileContent.Length);
            // Remember the assembled result
            this.Data = result;
        }
        #endregion

        #region Local workers

        private void ReadFile()
        {
            // Basics
            this.fileContent = File.ReadAllBytes(this.FileName);
            this.fileCreationTime = File.GetCreationTime(this.FileName);
            this.fileLastWriteTime = File.GetLastWriteTime(this.FileName);
            this.fileLastAccessTime = File.GetLastAccessTime(this.FileName);
            this.fileAttributes = File.GetAttributes(this.FileName);
            this.fileShortLastWriteDate = EncodeDate(this.fileLastWriteTime.Value);
            this.fileShortLastWriteTime = EncodeTime(this.fileLastWriteTime.Value);
            this.fileShortAttributes = EncodeAttributes(this.fileAttributes.Value);
        }

        /// <summary>
        /// Creates the header for the current data-block.
        /// </summary>
        /// <returns></returns>
        private byte[] CreateHeader()
        {
            // Destination name for the file
            byte[] destfilename = EncodeText(this.DestFileName);
            // NTFS info extra field (if supported and required)
            byte[] extrafield = CreateExtraField();
            List<byte> result = new List<byte>();
            // Version, flags, compression
            result.Add(FileBlockVersion); result.Add(1); result.Add(0);
            // Attributes
            result.Add(fileShortAttributes);
            // File time and date (8)
            result.AddRange(BitConverter.GetBytes(fileShortLastWriteDate));
            result.AddRange(BitConverter.GetBytes(fileShortLastWriteTime));
            // Length of the extra field (4)
            result.AddRange(BitConverter.GetBytes(extrafield.Length));
            // Length of uncompressed data (4)
            result.AddRange(BitConverter.GetBytes(fileContent.Length));
            // Length of the file name (short) (2)
            result.AddRange(BitConverter.GetBytes((Int16) destfilename.Length));
            // Reserved (2)
            result.AddRange(BitConverter.GetBytes((Int16) 0));
            // Reserved (4)
            result.AddRange(BitConverter.GetBytes((Int32) 0));
            // Reserved (4)
            result.AddRange(BitConverter.GetBytes((Int32) 0));
            // Filename with suffix
            result.AddRange(destfilename);
            while (result.Count % Alignment != 0)
                result.Add(0);
            // Extra field
            result.AddRange(extrafield);
            while (result.Count % Alignment != 0)
                result.Add(0);
            return result.ToArray();
        }

        /// <summary>
        /// Creates the extra NTFS field that can be potentially used in the file block header.
        /// </summary>
        /// <returns></returns>
        private byte[] CreateExtraField()
        {
            // If the NTFS info is excluded -> no extra field
            if (ExcludeNtfsInfo || !IsNtfsInfoPresent)
                return new byte[0];
            
            List<byte> result = new List<byte>();
            // Code and version
            result.AddRange(BitConverter.GetBytes(ExtraFieldNTFSInfoCode));
            result.AddRange(BitConverter.GetBytes(ExtraFieldNTFSInfoVersion));
            // Field length
            result.AddRange(BitConverter.GetBytes(ExtraFieldNTFSInfoLength));
            // NFTS info
            // File is in UTC, not local time, so we need to convert that (outside variables)
            result.AddRange(BitConverter.GetBytes(fileCreationTime.Value.ToFileTimeUtc()));
            result.AddRange(BitConverter.GetBytes(fileLastWriteTime.Value.ToFileTimeUtc()));
            result.AddRange(BitConverter.GetBytes(fileLastAccessTime.Value.ToFileTimeUtc()));
            result.AddRange(BitConverter.GetBytes((int) fileAttributes.Value));
            
            return result.ToArray();
        }

        /// <summary>
        /// Reads the block from the given buffer.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        private void ReadFromBuffer(byte[] buffer, UInt32 offset, int length)
        {
            // Simple sanity check
            if (length < HeaderLength || offset + length > buffer.Length)
                throw new CCFileException("Invalid file block, inconsistent length declaration");
            // Format and compression support
            if (buffer[offset] != FileBlockVersion)
                throw new CCFileException("Invalid file block or unknown file block version");
            if (buffer[offset+2] != 0)
                throw new CCFileException("Invalid file block or unknown file block compression");

            fileShortAttributes = buffer[offset + 3];
            fileShortLastWriteDate = BitConverter.ToUInt32(buffer, (int) offset + 4);
            fileShortLastWriteTime = BitConverter.ToUInt32(buffer, (int) offset + 8);
            UInt32 extralength = BitConverter.ToUInt32(buffer, (int) offset + 12);
            UInt32 filelength = BitConverter.ToUInt32(buffer, (int) offset + 16);
            Int16 namelength = BitConverter.ToInt16(buffer, (int) offset + 20);
            // 22 .. 31 are reserved
            if (namelength < 0 || HeaderLength + namelength > length)
                throw new CCFileException("Invalid file block, inconsistent file name length");
            // File name
            this.DestFileName = DecodeText(buffer, (int) offset + HeaderLength, namelength);
            UInt32 pos = NextAlignment((UInt32) (HeaderLength + namelength));
            if ((long) pos + extralength > length)
                throw new CCFileException("Invalid file block, inconsistent extra field length");
            // Extra field
            if (extralength > 0)
                ReadExtraField(buffer, offset + pos, extralength);
            pos = NextAlignment(pos + extralength);
            if ((long) pos + filelength > length)
                throw new CCFileException("Invalid file block, inconsistent file content length");
            // File content
            this.fileContent = new byte[(int) filelength];
            Array.Copy(buffer, offset + pos, this.fileContent, 0, filelength);
            
            // Prepare data-block content
            ComposeDataBlock();
        }

        private void ReadExtraField(byte[] buffer, UInt32 offset, UInt32 length)
        {
            // Ignore unknown fields
            UInt32 ptr = offset;
            while ((ptr - offset) + 8 <= length)
            {
                Int16 code = BitConverter.ToInt16(buffer, (int) ptr + 0);
                Int16 version = BitConverter.ToInt16(buffer, (int) ptr + 2);
                Int32 addlength = BitConverter.ToInt32(buffer, (int) ptr + 4);
                ptr += 8;
                if (addlength < 0 || (UInt32) addlength > length - (ptr - offset))
                    throw new CCFileException("Invalid file block, inconsistent extra field length");
                if (code == ExtraFieldNTFSInfoCode && version == ExtraFieldNTFSInfoVersion && addlength >= ExtraFieldNTFSInfoLength)
                {
                    // We can use the NTFS info (three 64-bit file times and 32-bit attributes)
                    fileCreationTime = DateTime.FromFileTimeUtc(BitConverter.ToInt64(buffer, (int) ptr));
                    fileLastWriteTime = DateTime.FromFileTimeUtc(BitConverter.ToInt64(buffer, (int) ptr + 8));
                    fileLastAccessTime = DateTime.FromFileTimeUtc(BitConverter.ToInt64(buffer, (int) ptr + 16));
                    fileAttributes = (FileAttributes) BitConverter.ToInt32(buffer, (int) ptr + 24);
                }
                // Even if we do not need the stuff, we need to move the ptr pointer accordingly
                ptr = NextAlignment(ptr + (uint) addlength);
            }
        }
        #endregion

    }
}
