/*
 * Builds and parses a binary container of coded data blocks. Each container has a 32-byte header,
 * an optional index table and/or per-block link entries, the block data (optionally encrypted as
 * one unit) and an optional two-byte CRC16 footer. Callers fill the block list through the Add,
 * Insert, Update and Remove methods, which set Modified. Save then runs SetOffset and Finalize to
 * lay out the bytes, and keeps the result cached until Modified or the encryption, password or
 * verify setting changes. ReadFile checks the header and CRC, decrypts if needed, and refills the
 * list through the random, sequential or single-block reader chosen by the header's index mode;
 * SaveFile writes the bytes to FileName or expands a text template.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using ObvaVex;
using ObvaVex.Utils;

namespace Zalmerio.CCFile
{
    public class CCFileManager
    {
        /// <summary>
        /// Size of both the header checksum slot at the end of the header and the CRC16 footer;
        /// GetHeaderChecksum sums every header byte before these trailing ones.
        /// </summary>
        private const int FooterLength = 2;
        /// <summary>
        /// Its ASCII bytes serve as the 16-byte IV for every Rijndael and AES encode and decode, so
        /// writing and reading must use the same value.
        /// </summary>
        private const string Iv = "QWExcfTyUxxLOafO";
        private readonly List<CCBlock> blocks = new List<CCBlock>();
        /// <summary>
        /// Bytes built by the last Save; the fields below record the Encryption, Password and
        /// Verify values they were built with, so Save can tell when they are stale.
        /// </summary>
        private byte[] cachedFile = null;
        private EncryptionMode cachedEncryption;
        private string cachedPassword;
        private VerifyMode cachedVerify;

        /// <summary>
        /// Sets the 32-byte header size and version 1 before Init; HeaderLength cannot be set from
        /// outside, and ReadFile rejects any file whose stored header length differs.
        /// </summary>
        public CCFileManager()
        {
            HeaderLength = 32;
            FileVersion = 1;
            Init();
        }

        /// <summary>
        /// Gets the blocks.
        /// </summary>
        /// <value>
        /// The blocks.
        /// </value>
        public IEnumerable<CCBlock> Blocks
        {
            get { return blocks; }
        }

        /// <summary>
        /// Gets the blocks count.
        /// </summary>
        /// <value>
        /// The blocks count.
        /// </value>
        public int BlocksCount
        {
            get { return blocks.Count; }
        }

        /// <summary>
        /// Gets or sets the container code.
        /// </summary>
        /// <value>
        ///   The container code.
        /// </value>
        public short ContainerCode { get; set; }

        /// <summary>
        /// Gets or sets the container subcode.
        /// </summary>
        /// <value>
        ///   The container subcode.
        /// </value>
        public short ContainerSubcode { get; set; }

        /// <summary>
        /// Gets or sets the encryption.
        /// </summary>
        /// <value>
        /// The encryption.
        /// </value>
        public EncryptionMode Encryption { get; set; }

        /// <summary>
        /// Path of the text file that SaveFile writes when exporting through TemplateFile.
        /// </summary>
        public string ExportFile { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; set; }

        /// <summary>
        /// Gets the file version.
        /// </summary>
        /// <value>
        /// The file version.
        /// </value>
        public short FileVersion { get; private set; }

        /// <summary>
        /// Gets the length of the header bytes.
        /// </summary>
        /// <value>
        /// The length of the header bytes.
        /// </value>
        public short HeaderLength { get; private set; }

        /// <summary>
        /// Gets or sets the block index.
        /// </summary>
        /// <value>
        /// The block index.
        /// </value>
        public IndexTableMode IndexTable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CCFileManager"/> is modified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        public bool Modified { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the template file.
        /// </summary>
        /// <value>
        /// The template file.
        /// </value>
        public string TemplateFile { get; set; }

        /// <summary>
        /// Gets the total length.
        /// </summary>
        /// <value>
        /// The total length.
        /// </value>
        public uint TotalLength
        {
            get
            {
                // Sums only the blocks' Length values, without header or index entries; GetHeader
                // stores the result at bytes 16–19, and ReadFile uses it as the size of a
                // single-block container.
                uint length = 0;
                foreach (CCBlock block in blocks)
                {
                    length += block.Length;
                }
                return length;
            }
        }

        /// <summary>
        /// Gets or sets the integrity verify checksum.
        /// </summary>
        /// <value>
        /// The verify mode.
        /// </value>
        public VerifyMode Verify { get; set; }

        public static Version Version
        {
            get
            {
                // Reports the version of the assembly holding this code, not the container's
                // FileVersion.
                Assembly assembly = Assembly.GetExecutingAssembly();

                return assembly.GetName().Version;
            }
        }

        /// <summary>
        /// Adds the specified block.
        /// </summary>
        /// <param name="block">The block.</param>
        public void AddBlock(CCBlock block)
        {
            blocks.Add(block);
            // Marks the container dirty so the next Save rebuilds instead of returning the cached
            // bytes.
            Modified = true;
        }

        /// <summary>
        /// Adds the specified file to an existing container.
        /// </summary>
        /// <param name="code">Block code.</param>
        /// <param name="subcode">Block subcode.</param>
        /// <param name="fileName">Filename.</param>
        public void AddBlock(short code, short subcode, string fileName)
        {
            try
            {
                AddBlock(new CCBlock(code, subcode, fileName));
            }
            catch (Exception ex)
            {
                // Any failure while building the block is rethrown as CCFileException carrying
                // only the message text.
                throw new CCFileException(ex.Message);
            }
        }

        /// <summary>
        /// Adds the specified file to a Bin type container.
        /// </summary>
        /// <param name="subcode">Block subcode.</param>
        /// <param name="fileName">Filename.</param>
        public void AddFile(short subcode, string fileName)
        {
            AddBlock(new CCFileBlock(subcode, fileName));
        }

        /// <summary>
        /// Decrypts buffer[offset, offset+length) with Rijndael, using a 128-bit key from
        /// FixPassword and the fixed IV. Returns a copy in which the bytes before and after that
        /// range are kept as they are, so absolute offsets stored in the index still point to the
        /// right place. Returns null on success; on any failure, including a bad password, output
        /// is the original buffer and the exception message is returned instead of thrown.
        /// </summary>
        public string Decode(byte[] buffer, int offset, int length, out byte[] output)
        {
            try
            {
                var raw = new List<byte>();
                for (var i = 0; i < offset; i++)
                {
                    raw.Add(buffer[i]);
                }
                var myRijndael = new RijndaelManaged
                {
                    KeySize = 128,
                    BlockSize = 128,
                    Key = ASCIIEncoding.ASCII.GetBytes(FixPassword(Password)),
                    IV = ASCIIEncoding.ASCII.GetBytes(Iv)
                };
                ICryptoTransform cryptor = myRijndael.CreateDecryptor();

                // TransformFinalBlock also removes the default PKCS7 padding, so the decrypted
                // section can be shorter than length.
                raw.AddRange(cryptor.TransformFinalBlock(buffer, offset, length));
                for (var i = offset + length; i < buffer.Length; i++)
                {
                    raw.Add(buffer[i]);
                }
                output = raw.ToArray();
                return null;
            }
            catch (Exception ex)
            {
                output = buffer;
                return ex.Message;
            }
        }

        /// <summary>
        /// Same contract as Decode but with AesManaged; ReadFile picks it when the header's
        /// encryption byte says AES.
        /// </summary>
        public string DecodeAES(byte[] buffer, int offset, int length, out byte[] output)
        {
            try
            {
                var raw = new List<byte>();
                for (var i = 0; i < offset; i++)
                {
                    raw.Add(buffer[i]);
                }
                var aesProvider = new AesManaged
                {
                    KeySize = 128,
                    BlockSize = 128,
                    Key = ASCIIEncoding.ASCII.GetBytes(FixPassword(Password)),
                    IV = ASCIIEncoding.ASCII.GetBytes(Iv)
                };
                ICryptoTransform cryptor = aesProvider.CreateDecryptor();

                raw.AddRange(cryptor.TransformFinalBlock(buffer, offset, length));
                for (var i = offset + length; i < buffer.Length; i++)
                {
                    raw.Add(buffer[i]);
                }
                output = raw.ToArray();
                return null;
            }
            catch (Exception ex)
            {
                output = buffer;
                return ex.Message;
            }
        }

        /// <summary>
        /// Encrypts only the given range, so the header stays plain; FixPassword throws
        /// CCFileException for an empty Password or one longer than 16 characters.
        /// </summary>
        public byte[] Encode(byte[] buffer, int offset, int length)
        {
            var myRijndael = new RijndaelManaged
            {
                KeySize = 128,
                BlockSize = 128,
                Key = ASCIIEncoding.ASCII.GetBytes(FixPassword(Password)),
                IV = ASCIIEncoding.ASCII.GetBytes(Iv)
            };
            ICryptoTransform cryptor = myRijndael.CreateEncryptor();
            return cryptor.TransformFinalBlock(buffer, offset, length);
        }

        /// <summary>
        /// AES counterpart of Encode with CBC set explicitly; PKCS7 padding rounds the output up to
        /// the next multiple of 16, adding a whole block when the input already is one.
        /// </summary>
        public byte[] EncodeAES(byte[] buffer, int offset, int length)
        {
            var aesProvider = new AesManaged
            {
                KeySize = 128,
                BlockSize = 128,
                Mode = CipherMode.CBC,
                Key = ASCIIEncoding.ASCII.GetBytes(FixPassword(Password)),
                IV = ASCIIEncoding.ASCII.GetBytes(Iv)
            };
            ICryptoTransform cryptor = aesProvider.CreateEncryptor();
            return cryptor.TransformFinalBlock(buffer, offset, length);
        }

        /// <summary>
        /// Gets the block with the specified id.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        public CCBlock GetBlock(int code)
        {
            // Returns the first block with this code, or null when none matches.
            int index = blocks.IndexOf(item => item.Code == code);
            if (index != -1)
            {
                return blocks[index];
            }
            return null;
        }

        /// <summary>
        /// Gets the specified block.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="subcode">The subcode.</param>
        /// <returns></returns>
        public CCBlock GetBlock(int code, int subcode)
        {
            int index = blocks.IndexOf(item => item.Code == code && item.Subcode == subcode);
            if (index != -1)
            {
                return blocks[index];
            }
            return null;
        }

        /// <summary>
        /// Gets the block at position index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public CCBlock GetBlockAt(int index)
        {
            // Out-of-range indexes give null instead of throwing.
            if (index >= 0 && index < blocks.Count)
            {
                return blocks[index];
            }
            return null;
        }

        /// <summary>
        /// Gets the blocks with the specified id.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        public CCBlock[] GetBlocks(int code)
        {
            // Returns a new array rather than a live view of the list.
            return blocks.Where(item => item.Code == code).ToArray();
        }

        /// <summary>
        /// Resets this instance to its default state.
        /// </summary>
        public void Init()
        {
            // Clears blocks and restores defaults; Encryption, ContainerSubcode, TemplateFile,
            // ExportFile and the Save cache are left unchanged, so a reused instance keeps its
            // last encryption setting.
            Verify = VerifyMode.None;
            ContainerCode = 0;
            IndexTable = IndexTableMode.Random;
            blocks.Clear();
            FileName = string.Empty;
            Modified = false;
            Password = string.Empty;
        }

        /// <summary>
        /// Inserts the block.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="block">The block.</param>
        public void InsertBlock(int index, CCBlock block)
        {
            blocks.Insert(index, block);
            Modified = true;
        }

        /// <summary>
        /// Lists each block as its zero-based position followed by its CreateReport text, one per
        /// line.
        /// </summary>
        public string PrintBlocks()
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < blocks.Count; i++)
            {
                builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}", i, blocks[i].CreateReport()));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reads the file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void ReadFile(string fileName)
        {
            FileName = fileName;
            ReadFile();
        }

        /// <summary>
        /// Reads the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void ReadStream(Stream stream)
        {
            // Copies the whole stream into memory first, because ReadFile needs the complete byte
            // array to check the header and CRC.
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                ReadFile(ms.ToArray());
            }
        }

        public void ReadBytes(byte[] binaryData)
        {
            ReadFile(binaryData);
        }

        /// <summary>
        /// Removes the specified block.
        /// </summary>
        /// <param name="block">The block.</param>
        public void RemoveBlock(CCBlock block)
        {
            if (blocks.Remove(block))
            {
                Modified = true;
            }
        }

        /// <summary>
        /// Removes any block with the specified id.
        /// </summary>
        /// <param name="code">The code.</param>
        public void RemoveAnyBlock(int code)
        {
            // Iterates the snapshot from GetBlocks, so removing blocks inside the loop does not
            // disturb enumeration.
            foreach (CCBlock block in GetBlocks(code))
            {
                if (block != null)
                {
                    RemoveBlock(block);
                }
            }
        }

        /// <summary>
        /// Removes any block with the specified id.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="subcode">The subcode.</param>
        public void RemoveAnyBlock(int code, int subcode)
        {
            CCBlock block;

            // Removes the first remaining match on each pass until GetBlock finds none, so every
            // duplicate with this code and subcode goes.
            do
            {
                block = GetBlock(code, subcode);
                if (block != null)
                {
                    RemoveBlock(block);
                }
            } while (block != null);
        }

        /// <summary>
        /// Sets the offset.
        /// </summary>
        public void SetOffset()
        {
            // Walks the blocks in list order, giving each the absolute data position Finalize will
            // lay it out at. Example with Random index and 2 blocks: the first data starts at 32 +
            // 2×16 = 64. In the Sequential modes each block first aligns to 4 and skips its own
            // 16-byte link entry, so a block reached at 64 gets its data at 80.
            uint offsetindex = (uint)HeaderLength;
            if (IndexTable == IndexTableMode.Random || IndexTable == IndexTableMode.RandomAndSequential)
            {
                // The Random modes place one 16-byte entry per block right after the header.
                offsetindex += (uint)(blocks.Count * 16);
            }

            bool sequential = (IndexTable == IndexTableMode.Sequential || IndexTable == IndexTableMode.RandomAndSequential);
            for (var i = 0; i < blocks.Count; i++)
            {
                if (sequential)
                {
                    // Mirrors the zero padding Finalize inserts before each link entry.
                    while (offsetindex % 4 != 0)
                    {
                        offsetindex++;
                    }
                    offsetindex += 16;
                }
                // The value returned by the block's SetOffset becomes the position its Length is
                // added to.
                offsetindex = blocks[i].SetOffset(offsetindex);
                offsetindex += blocks[i].Length;
            }
        }

        /// <summary>
        /// On success, returns null and sets file to the container bytes. When encryption is on and
        /// Password is empty or longer than 16 characters, it instead returns a message and leaves
        /// file null; these checks run before FixPassword would throw.
        /// </summary>
        public string Save(out byte[] file)
        {
            file = null;
            if (Encryption != EncryptionMode.None)
            {
                if (string.IsNullOrEmpty(Password))
                {
                    return "Password missing";
                }
                if (Password.Length > 16)
                {
                    return "Password max length is 16 characters";
                }
            }
            // Rebuilds only when nothing is cached, Modified is set, or Encryption, Password or
            // Verify differ from the last build; setting ContainerCode or IndexTable directly does
            // not set Modified.
            if (cachedFile == null || cachedFile.Length == 0 || Modified
                || Encryption != cachedEncryption || Password != cachedPassword || Verify != cachedVerify)
            {
                cachedFile = Finalize();
                cachedEncryption = Encryption;
                cachedPassword = Password;
                cachedVerify = Verify;
                Modified = false;
            }
            // Callers receive the cached array itself, so changes they make to it show up in later
            // Save results.
            file = cachedFile;
            return null;
        }

        /// <summary>
        /// Returns Save's error, or returns without writing when Save produced no bytes. Bin writes
        /// to FileName and returns any I/O error as a message. Export expands TemplateFile into
        /// ExportFile, and file errors there are thrown.
        /// </summary>
        public string SaveFile(OutputType outputType = OutputType.Bin)
        {
            byte[] outputfile;

            string result = Save(out outputfile);
            if (!string.IsNullOrEmpty(result) || outputfile == null || outputfile.Length == 0)
            {
                return result;
            }
            switch (outputType)
            {
                case OutputType.Bin:
                    try
                    {
                        File.WriteAllBytes(FileName, outputfile);
                    }
                    catch (Exception ex)
                    {
                        result = ex.Message;
                    }
                    break;
                case OutputType.Export:
                    result = SaveToTemplate(TemplateFile, outputfile, ExportFile);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Overwrites, in place, the data of the first block with this code and subcode. The
        /// content must have the same length, so stored offsets stay valid and only the cache is
        /// invalidated.
        /// </summary>
        public void UpdateBlock(short code, short subcode, byte[] content)
        {
            CCBlock block = GetBlock(code, subcode);
            if (block == null)
            {
                throw new CCFileException("UpdateBlock: Block not found");
            }
            if (block.Data.Length != content.Length)
            {
                throw new CCFileException("Cannot update block data: length mismatch");
            }
            Buffer.BlockCopy(content, 0, block.Data, 0, content.Length);
            Modified = true;
        }

        /// <summary>
        /// Lays out the plain header, then builds data: the random index if enabled, then for each
        /// block an optional 4-aligned link entry followed by its padded data. Data is encrypted as
        /// a whole and padded to 4 when a footer follows. The footer offset and header checksum are
        /// then written and the CRC appended. SetOffset runs first so index entries carry current
        /// offsets.
        /// </summary>
        private byte[] Finalize()
        {
            SetOffset();
            var output = new List<byte>();
            var data = new List<byte>();
            output.AddRange(GetHeader());

            // Position in data of the previous link entry's next-offset field (entry start + 8),
            // or -1 before the first entry; it is filled in once the next entry's position is
            // known.
            int offset = -1;
            if (IndexTable == IndexTableMode.Random || IndexTable == IndexTableMode.RandomAndSequential)
            {
                data.AddRange(GetBlockIndex());
            }
            for (var i = 0; i < blocks.Count; i++)
            {
                if (IndexTable == IndexTableMode.Sequential || IndexTable == IndexTableMode.RandomAndSequential)
                {
                    while (data.Count % 4 != 0)
                    {
                        data.Add(0);
                    }
                    if (offset >= 0)
                    {
                        // Output holds only the header here, so data.Count + output.Count is the
                        // absolute file position of the entry about to be written. Example: in
                        // Sequential mode the first entry sits at data 0, leaving offset 8; if the
                        // next entry lands at data 40, bytes 8–11 become 72.
                        byte[] ofs = BitConverter.GetBytes(data.Count + output.Count);
                        data[offset] = ofs[0];
                        data[offset + 1] = ofs[1];
                        data[offset + 2] = ofs[2];
                        data[offset + 3] = ofs[3];
                    }
                    offset = data.Count + 8;
                    data.AddRange(blocks[i].GetIndexTableEntry());
                }
                data.AddRange(blocks[i].GetDataWithPad());
            }
            // The last link entry's next offset becomes 0xFFFFFFFF, the terminator
            // SequentialReadFromBuffer stops on.
            if (offset >= 0)
            {
                data[offset] = 0xFF;
                data[offset + 1] = 0xFF;
                data[offset + 2] = 0xFF;
                data[offset + 3] = 0xFF;
            }

            // Only data is encrypted; the header stays readable so ReadFile can get mode, lengths
            // and checksum before decrypting.
            switch (Encryption)
            {
                case EncryptionMode.None:
                    output.AddRange(data);
                    break;
                case EncryptionMode.Rijndael:
                    output.AddRange(Encode(data.ToArray(), 0, data.Count));
                    break;
                case EncryptionMode.AES:
                    output.AddRange(EncodeAES(data.ToArray(), 0, data.Count));
                    break;
            }
            // Aligns the footer start to 4 bytes; the footer offset recorded next is the length
            // after this padding.
            if (Verify != VerifyMode.None)
            {
                while (output.Count % 4 != 0)
                {
                    output.Add(0);
                }
            }
            // Runs before GetFooter so the CRC is computed over the same bytes ReadFile sees once
            // it cuts the footer off.
            AddHeaderChecksum(ref output, true);
            output.AddRange(GetFooter(output.ToArray()));

            return output.ToArray();
        }

        /// <summary>
        /// Works on an array copy: first writes the output length as the footer offset at bytes
        /// 20–23 (when asked), then writes the header checksum into the last two header bytes. Only
        /// those six bytes are copied back into output. The offset goes in first so the checksum
        /// includes it.
        /// </summary>
        private void AddHeaderChecksum(ref List<byte> output, bool updatefooteroffset)
        {
            byte[] buffer = output.ToArray();
            if (updatefooteroffset)
            {
                Array.Copy(BitConverter.GetBytes(output.Count), 0, buffer, 20, 4);
            }
            Array.Copy(BitConverter.GetBytes(GetHeaderChecksum(buffer)), 0, buffer, HeaderLength - 2, 2);
            int[] bytes = { 20, 21, 22, 23, HeaderLength - 2, HeaderLength - 1 };
            for (var i = 0; i < bytes.Length; i++)
            {
                output[bytes[i]] = buffer[bytes[i]];
            }
        }

        /// <summary>
        /// Formats bytes as assembler-style .byte lines holding byteperline hex values each.
        /// Example: {1,2,3} with 2 per line gives ".byte  0x01,0x02" and ".byte  0x03"; an empty
        /// buffer gives an empty string.
        /// </summary>
        private static string ExportToSFile(byte[] buffer, int byteperline)
        {
            var export = new StringBuilder();
            for (var i = 0; i < buffer.Length; i++)
            {
                if (i % byteperline == 0)
                {
                    if (i != 0)
                    {
                        export.AppendLine();
                    }
                    export.Append(".byte  ");
                }
                else
                {
                    export.Append(',');
                }
                export.Append(String.Format(CultureInfo.InvariantCulture, "0x{0:X2}", buffer[i]));
            }
            return export.ToString();
        }

        /// <summary>
        /// Repeats the password until it reaches 16 characters and cuts it there, giving 16 key
        /// bytes once ASCII-encoded. Example: "abc" becomes "abcabcabcabcabca".
        /// </summary>
        private static string FixPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new CCFileException("Empty password not allowed");
            }
            if (password.Length > 16)
            {
                throw new CCFileException("Max length of password is 16 characters");
            }
            var fixedpassword = new StringBuilder();
            while (fixedpassword.Length < 16)
            {
                fixedpassword.Append(password);
            }
            return fixedpassword.ToString().Substring(0, 16);
        }

        private byte[] GetBlockIndex()
        {
            var data = new List<byte>();
            for (var i = 0; i < blocks.Count; i++)
            {
                data.AddRange(blocks[i].GetIndexTableEntry());
            }
            return data.ToArray();
        }

        /// <summary>
        /// Adds header bytes 0 up to HeaderLength − 3, leaving out the checksum field itself, so
        /// the same sum serves for writing and for checking. At most 30 × 255 = 7650, which fits in
        /// a ushort.
        /// </summary>
        private ushort GetHeaderChecksum(byte[] buffer)
        {
            ushort checksum = 0;
            for (var i = 0; i < HeaderLength - FooterLength; i++)
            {
                checksum += buffer[i];
            }
            return checksum;
        }

        /// <summary>
        /// Builds the header through BitConverter: "CC" magic, then version, verify, encryption and
        /// flags bytes, then header length, container code and subcode, block count and data
        /// length. The footer offset and checksum are zeroed here and filled in later by
        /// AddHeaderChecksum.
        /// </summary>
        private byte[] GetHeader()
        {
            var bytes = new byte[HeaderLength];
            bytes[0] = (byte)'C';
            bytes[1] = (byte)'C';
            bytes[2] = (byte)FileVersion;
            bytes[3] = (byte)Verify;
            bytes[4] = (byte)Encryption;
            // Bit 0 is always set; ReadFile does not check it.
            bytes[5] |= 0x01;    //Flags
            if (blocks.Count > 0)
            {
                // Index mode goes in bits 4–5 only when blocks exist; with none, ReadFile sees
                // mode None.
                bytes[5] |= (byte)((int)IndexTable << 4);
            }
            Array.Copy(BitConverter.GetBytes(HeaderLength), 0, bytes, 6, 2);    //Header length
            Array.Copy(BitConverter.GetBytes(ContainerCode), 0, bytes, 8, 2);   //Container code
            Array.Copy(BitConverter.GetBytes(ContainerSubcode), 0, bytes, 10, 2);   //Container subcode
            Array.Copy(BitConverter.GetBytes(blocks.Count), 0, bytes, 12, 4);   //Blocks count
            Array.Copy(BitConverter.GetBytes(TotalLength), 0, bytes, 16, 4);    //Data length
            Array.Copy(BitConverter.GetBytes(0), 0, bytes, 20, 4);  //Footer offset
            Array.Copy(BitConverter.GetBytes((short)0), 0, bytes, HeaderLength - FooterLength, 2);  //Header checksum
            return bytes;
        }

        /// <summary>
        /// No footer without verify. For Crc16 it returns two bytes of the checksum over buffer,
        /// with HeaderLength passed to the Crc16 routine; any other mode throws.
        /// </summary>
        private byte[] GetFooter(byte[] buffer)
        {
            if (Verify == VerifyMode.None)
            {
                return new byte[0];
            }
            if (Verify == VerifyMode.Crc16)
            {
                Crc16 crc = new Crc16();
                ushort checksum = crc.ComputeChecksum(buffer, HeaderLength);
                var bytes = new byte[FooterLength];

                Array.Copy(BitConverter.GetBytes((short)checksum), 0, bytes, 0, FooterLength);
                return bytes;
            }
            throw new CCFileException("Unknown verify mode");
        }

        /// <summary>
        /// Treats the data after the header as one block with code and subcode 0, using the
        /// header's data length.
        /// </summary>
        private void MonoReadFromBuffer(byte[] buffer, uint offset, int length)
        {
            blocks.Add(CCBlock.Create(0, 0, buffer, offset, length));
        }

        /// <summary>
        /// Reads nblock 16-byte entries starting at offset: code (2 bytes), subcode (2), length (4)
        /// and absolute data offset (4); bytes 12–15 are not read. Example: entry 1 starts at 32 +
        /// 16 = 48, so its data offset sits at 56.
        /// </summary>
        private void RandomReadFromBuffer(byte[] buffer, uint offset, int nblock)
        {
            for (uint i = 0; i < nblock; i++)
            {
                short code = BitConverter.ToInt16(buffer, (int)offset + (int)i * 16);
                short subcode = BitConverter.ToInt16(buffer, (int)offset + (int)i * 16 + 2);
                int length = BitConverter.ToInt32(buffer, (int)offset + (int)i * 16 + 4);
                uint dataoffset = BitConverter.ToUInt32(buffer, (int)offset + (int)i * 16 + 8);

                blocks.Add(CCBlock.Create(code, subcode, buffer, dataoffset, length));
            }
        }

        private void ReadFile()
        {
            // A missing file returns silently, leaving the current blocks and settings as they
            // were.
            if (!File.Exists(FileName))
            {
                return;
            }
            byte[] buffer = File.ReadAllBytes(FileName);

            ReadFile(buffer);
        }

        /// <summary>
        /// Checks length, magic, header length and header checksum, then verifies any CRC before
        /// replacing the blocks. For an encrypted file with no Password set, it asks
        /// RequestPassword, or returns with an empty block list when no callback is given. A
        /// decryption failure resets everything through Init and throws.
        /// </summary>
        public void ReadFile(byte[] buffer, Func<string> RequestPassword = null)
        {
            if (buffer.Length < HeaderLength)
            {
                throw new CCFileException("Invalid file length");
            }
            if (buffer[0] != 'C' || buffer[1] != 'C')
            {
                throw new CCFileException("Invalid magic number");
            }
            // FileVersion, Verify, Encryption and IndexTable are overwritten here, before the
            // later checks, so a rejected file still leaves them changed.
            FileVersion = buffer[2];
            Verify = (VerifyMode)buffer[3];
            Encryption = (EncryptionMode)buffer[4];
            // Bits 4–5 of the flags byte, values 0–3 matching IndexTableMode.
            IndexTable = (IndexTableMode)((buffer[5] & 0x30) >> 4);
            ushort headerlength = BitConverter.ToUInt16(buffer, 6);
            // HeaderLength is 32, so only that stored value is accepted.
            if (headerlength != HeaderLength)
            {
                throw new CCFileException("Invalid header length value");
            }
            ContainerCode = BitConverter.ToInt16(buffer, 8);
            ContainerSubcode = BitConverter.ToInt16(buffer, 10);
            int nblock = BitConverter.ToInt32(buffer, 12);
            int datalength = BitConverter.ToInt32(buffer, 16);
            int footeroffset = BitConverter.ToInt32(buffer, 20);
            ushort checksum = BitConverter.ToUInt16(buffer, HeaderLength - FooterLength);
            if (GetHeaderChecksum(buffer) != checksum)
            {
                throw new CCFileException("Invalid header checksum");
            }
            if (Verify == VerifyMode.Crc16)
            {
                // The header's footer offset points at the stored CRC; the buffer is then
                // shortened by the two footer bytes, so the CRC is recomputed over the same bytes
                // Finalize used.
                ushort headerchecksum = (ushort)BitConverter.ToInt16(buffer, footeroffset);
                Array.Resize(ref buffer, buffer.Length - FooterLength);
                Crc16 crc = new Crc16();
                ushort bufferchecksum = crc.ComputeChecksum(buffer, HeaderLength);
                if (headerchecksum != bufferchecksum)
                {
                    throw new CCFileException("Invalid file CRC");
                }
            }
            // Blocks are cleared only after the header and CRC checks pass.
            blocks.Clear();
            // A null RequestPassword leaves the list empty and Modified unchanged. An empty or
            // over-long reply from the callback makes FixPassword throw inside Decode, which then
            // reports an error.
            if (Encryption != EncryptionMode.None && string.IsNullOrEmpty(Password))
            {
                if (RequestPassword == null)
                {
                    return;
                }
                else
                {
                    Password = RequestPassword();
                }
            }

            switch (Encryption)
            {
                case EncryptionMode.None:
                    if (IndexTable == IndexTableMode.Random || IndexTable == IndexTableMode.RandomAndSequential)
                    {
                        RandomReadFromBuffer(buffer, headerlength, nblock);
                    }
                    else if (IndexTable == IndexTableMode.Sequential)
                    {
                        SequentialReadFromBuffer(buffer, headerlength, nblock);
                    }
                    else
                    {
                        MonoReadFromBuffer(buffer, headerlength, datalength);
                    }
                    break;
                case EncryptionMode.Rijndael:
                    byte[] rawcontent;

                    // Decrypts everything after the header; the result keeps the header in front,
                    // so offsets from the index still count from the file start.
                    string errorString = Decode(buffer, headerlength, buffer.Length - HeaderLength, out rawcontent);
                    if (string.IsNullOrEmpty(errorString))
                    {
                        if (IndexTable == IndexTableMode.Random || IndexTable == IndexTableMode.RandomAndSequential)
                        {
                            RandomReadFromBuffer(rawcontent, (uint)HeaderLength, nblock);
                        }
                        else if (IndexTable == IndexTableMode.Sequential)
                        {
                            SequentialReadFromBuffer(rawcontent, (uint)HeaderLength, nblock);
                        }
                        else
                        {
                            MonoReadFromBuffer(rawcontent, (uint)HeaderLength, datalength);
                        }
                    }
                    else
                    {
                        // Init also clears Password, so the next ReadFile of an encrypted file
                        // asks RequestPassword again.
                        Init();
                        throw new CCFileException("Error decrypting file");
                    }
                    break;
                case EncryptionMode.AES:
                    byte[] rawcontentaes;

                    string errorStringaes = DecodeAES(buffer, headerlength, buffer.Length - HeaderLength, out rawcontentaes);
                    if (string.IsNullOrEmpty(errorStringaes))
                    {
                        if (IndexTable == IndexTableMode.Random || IndexTable == IndexTableMode.RandomAndSequential)
                        {
                            RandomReadFromBuffer(rawcontentaes, (uint)HeaderLength, nblock);
                        }
                        else if (IndexTable == IndexTableMode.Sequential)
                        {
                            SequentialReadFromBuffer(rawcontentaes, (uint)HeaderLength, nblock);
                        }
                        else
                        {
                            MonoReadFromBuffer(rawcontentaes, (uint)HeaderLength, datalength);
                        }
                    }
                    else
                    {
                        Init();
                        throw new CCFileException("Error decrypting file");
                    }
                    break;
            }
            // Recomputes offsets for the blocks just read and clears Modified, since the list now
            // matches the file.
            SetOffset();
            Modified = false;
        }

        /// <summary>
        /// Copies each template line to outputfile, replacing every ${...} placeholder with
        /// SolveCommand's text. Example: "${SCONTENT;COLUMNS 8}" becomes the whole container as
        /// .byte lines of 8 values. Returns null; file errors are thrown.
        /// </summary>
        private string SaveToTemplate(string templatefile, byte[] maincontent, string outputfile)
        {
            string[] template = File.ReadAllLines(templatefile);
            var result = new StringBuilder();
            foreach (string line in template)
            {
                var sLine = line;
                int start, end;
                while (true)
                {
                    start = sLine.IndexOf("${", StringComparison.Ordinal);
                    if (start < 0)
                    {
                        break;
                    }
                    end = sLine.IndexOf('}', start + 1);
                    // A "${" with no closing brace after it stops the scan, and the rest of the
                    // line is kept as is.
                    if (end < 0)
                    {
                        break;
                    }
                    string cmd = sLine.Substring(start, end - start + 1);
                    string command = cmd.Substring(2, cmd.Length - 3);
                    // Replace substitutes every identical placeholder on the line at once, then
                    // the scan restarts from the line start.
                    sLine = sLine.Replace(cmd, SolveCommand(command, maincontent));
                }

                result.AppendLine(sLine);
            }
            File.WriteAllText(outputfile, result.ToString());
            return null;
        }

        /// <summary>
        /// Follows a chain of 16-byte link entries starting at offset. Each entry gives code,
        /// subcode, length and the absolute offset of the next entry, with the block data directly
        /// after the entry. 0xFFFFFFFF in the next-offset field ends the chain.
        /// </summary>
        private void SequentialReadFromBuffer(byte[] buffer, uint offset, int nblock)
        {
            uint blkCnt = 0;
            do
            {
                // Ensures the 12 bytes of entry fields read below lie inside the buffer.
                if (offset > buffer.Length - 12)
                {
                    throw new CCFileException("Out of buffer bounds");
                }
                short code = BitConverter.ToInt16(buffer, (int)offset);
                short subcode = BitConverter.ToInt16(buffer, (int)offset + 2);
                int length = BitConverter.ToInt32(buffer, (int)offset + 4);
                uint nextoffset = BitConverter.ToUInt32(buffer, (int)offset + 8);

                // For every entry except the last, the entry and its data must end before the
                // buffer does.
                if (nextoffset != 0xFFFFFFFF && offset >= buffer.Length - 16 - length)
                {
                    throw new CCFileException("Out of buffer bounds");
                }
                blocks.Add(CCBlock.Create(code, subcode, buffer, offset + 16, length));
                if (nextoffset == 0xFFFFFFFF)
                {
                    break;
                }
                offset = nextoffset;
                blkCnt++;
            } while (true);
            // blkCnt counts jumps, one fewer than blocks read; for example, 3 declared blocks need
            // exactly 2 jumps.
            if (blkCnt != nblock - 1)
            {
                throw new CCFileException("Number of block in file is different from that declared in header");
            }
        }

        /// <summary>
        /// Parses a ";"-separated command in which each part is a keyword and a value split on
        /// spaces: BLOCK, OFFSET, TYPE, COLUMNS or FORMAT. Defaults are block 0, offset 0,
        /// BYTEUNSIGNED, 16 columns and no format. The first part, whole and uppercased, picks the
        /// action; example: "VALUE;BLOCK 2;TYPE word" reads list position 2 as WORD.
        /// </summary>
        private string SolveCommand(string command, byte[] maincontent)
        {
            int blocknumber = 0;
            int offset = 0;
            string type = "BYTEUNSIGNED";
            int columns = 16;
            string format = null;
            string[] parameters = command.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string parameter in parameters)
            {
                string[] parts = parameter.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Keywords not listed, including the action word itself, are ignored.
                switch (parts[0].ToUpperInvariant())
                {
                    case "BLOCK":
                        blocknumber = Int32.Parse(parts[1], CultureInfo.InvariantCulture);
                        break;
                    case "OFFSET":
                        offset = Int32.Parse(parts[1], CultureInfo.InvariantCulture);
                        break;
                    case "TYPE":
                        type = parts[1].ToUpperInvariant();
                        break;
                    case "COLUMNS":
                        columns = Int32.Parse(parts[1], CultureInfo.InvariantCulture);
                        break;
                    case "FORMAT":
                        format = parts[1];
                        break;
                }
            }

            // SCONTENT exports the whole built container, VALUE reads from the block at that list
            // position, and any other action yields an empty string.
            switch (parameters[0].ToUpperInvariant())
            {
                case "SCONTENT":
                    return ExportToSFile(maincontent, columns);
                case "VALUE":
                    return blocks[blocknumber].GetValue(offset, type, format);
            }
            return String.Empty;
        }
    }
}
