using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace Zalmerio.CCFile
{
    /// <summary>
    /// Represents a block of data of the CCFile format.
    /// </summary>
    public class CCBlock
    {
        #region Constants

        /// <summary>
        /// The length of an index-table entry for a single block (16 bytes).
        /// </summary>
        public const UInt32 SingleItemLength = 16;

        #endregion

        #region Declarations

        // Data
        private UInt32 Padsize;        // Number of padding 00's needed for the current alignment

        #endregion

        #region Properties

        /// <summary>
        /// Block code.
        /// </summary>
        public Int16 Code { get; set; }
        /// <summary>
        /// Block content as a data buffer.
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// File name if this block is represented by a file.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Length of the data portion of the block (without the alignment padding that precedes it).
        /// </summary>
        public UInt32 Length
        {
            get
            {
                if (Data == null)
                    return 0;
                else
                    return (uint) Data.Length;
            }
        }
        /// <summary>
        /// File offset where this block should/can be placed while composing a CCFile.
        /// </summary>
        public UInt32 Offset { get; private set; }
        /// <summary>
        /// Subcode of the block.
        /// </summary>
        public Int16 Subcode { get; set; }
        /// <summary>
        /// Block alignment in bytes (4 by default).
        /// </summary>
        public UInt32 Alignment { get; set; } = 4;

        #endregion

        /// <summary>
        /// Creates a block-instance with the given block-code and subcode and the content of the given file.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="subcode"></param>
        /// <param name="fileName"></param>
        public CCBlock(Int16 code, Int16 subcode, string fileName) : this(code, subcode)
        {
            FileName = fileName;
            Data = File.ReadAllBytes(fileName);
        }

        /// <summary>
        /// Creates a block-instance with the given block-code and subcode and the whole given data buffer.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="subcode"></param>
        /// <param name="buffer"></param>
        public CCBlock(Int16 code, Int16 subcode, byte[] buffer) : this(code, subcode, buffer, 0, buffer.Length)
        {
        }

        /// <summary>
        /// Creates a block-instance with the given block-code and subcode and a part of the given data buffer.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="subcode"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        public CCBlock(Int16 code, Int16 subcode, byte[] buffer, UInt32 offset, int length) : this(code, subcode)
        {
            Offset = offset;
            Data = new byte[length];
            Array.Copy(buffer, offset, Data, 0, length);
        }

        /// <summary>
        /// Creates a block-instance with the given block-code and subcode.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="subcode"></param>
        public CCBlock(Int16 code, Int16 subcode)
        {
            Code = code;
            Subcode = subcode;
        }

        #region Methods

        /// <summary>
        /// Generates a set of string components that can be used for creating a textual representation of the block inside the file report.
        /// </summary>
        /// <returns></returns>
        public string[] CreateReportComponents()
        {
            // Short codes for code and subcode
            string code = "UNKN";
            string subcode = (Subcode != 0 ? "UNKN" : string.Empty);
            switch (Code)
            {
                case 0x0005: code = "OS"; break;
                case 0x0006: code = "OSRE"; break;
                case 0x00B0: code = "BOOT"; break;
                case 0x00B1: code = "BORE"; break;
                case 0x03B9: code = "APPL";
                    switch (Subcode)
                    {
                        case 0x0002: subcode = "CONF"; break;
                        case 0x0003: subcode = "POU"; break;
                        case 0x0007: subcode = "CHAN"; break;
                        case 0x0008: subcode = "INIT"; break;
                        case 0x0009: subcode = "INFO"; break;
                        case 0x000A: subcode = "PERS"; break;
                        case 0x000B: subcode = "IMAG"; break;
                        case 0x000C: subcode = "EMBE"; break;
                        case 0x000D: subcode = "LANG"; break;
                        case 0x000E: subcode = "META"; break;
                        case 0x000F: subcode = "FONT"; break;
                        case 0x0010: subcode = "RETE"; break;
                        case 0x0011: subcode = "DEVI"; break;
                        case 0x0012: subcode = "UOMs"; break;
                    }
                    break;
                case 0x03BA: code = "SECU";
                    if (Subcode == 0x0001) subcode = "RSAK";
                    break;
                case 0x03BB: code = "COMM";
                    switch (Subcode)
                    {
                        case 0x0001: subcode = "INFO"; break;
                        case 0x0002: subcode = "PROF"; break;
                        case 0x0003: subcode = "NFCG"; break;
                        case 0x0004: subcode = "LANG"; break;
                        case 0x0005: subcode = "BINC"; break;
                        case 0x0006: subcode = "TXTC"; break;
                        case 0x0007: subcode = "SCRC"; break;
                        case 0x0008: subcode = "PCRC"; break;
                        case 0x0009: subcode = "LCRC"; break;
                        case 0x000A: subcode = "BCRC"; break;
                        case 0x000B: subcode = "TCRC"; break;

                    }
                    break;
                case 0x000D: code = "LANG";
                    if (Subcode == 0x0001) subcode = "APPL";
                    break;
                case 0x03BD: code = "INFO";
                    if (Subcode == 0x0001) subcode = "SIZE";
                    break;
                case 0x03BC: code = "VERS";
                    switch (Subcode)
                    {
                        case 0x0001: subcode = "VCVS"; break;
                        case 0x0002: subcode = "VIDE"; break;
                    }
                    break;
                case 0x03BE: code = "RUNT";
                    if (Subcode == 0x0001) subcode = "SUPP"; break;
                   
            }

            // Final components
            return new string[]
            {
                string.Format("{0,-4} 0x{1:X4}", code, Code),
                string.Format("{0,-4} 0x{1:X4}", subcode, Subcode),
                string.Format("0x{0:X8}", Offset),
                string.Format("{0,10}", Length),
                CreateReportDataComponent()
            };
        }

        /// <summary>
        /// Creates a textual representation of this block for insertion into the file report.
        /// </summary>
        /// <returns></returns>
        public string CreateReport()
        {
            string[] components = CreateReportComponents();
            return string.Format(CultureInfo.InvariantCulture,  "{0},{1} {2} {3}   {4}", components[0], components[1], components[2], components[3], components[4]);
        }

        /// <summary>
        /// Sets the file offset for the current block. Also calculates the needed length of any padding.
        /// </summary>
        /// <param name="offset"></param>
        /// <returns>Returns the next available file offset inclusing alignment in case there was a change.</returns>
        public UInt32 SetOffset(UInt32 offset)
        {
            // Remember the new offset
            this.Offset = NextAlignment(offset);
            // Calculate the needed padding
            Padsize = this.Offset - offset;
            // Return the alignment
            return this.Offset;
        }
                
        /// <summary>
        /// Composes an index table entry for this block.
        /// </summary>
        /// <returns></returns>
        public byte[] GetIndexTableEntry()
        {
            byte[] result = new byte[SingleItemLength];
            UInt32 i = 0;
            Array.Copy(BitConverter.GetBytes(Code), 0, result, i, 2); i += 2;
            Array.Copy(BitConverter.GetBytes(Subcode), 0, result, i, 2); i += 2;
            Array.Copy(BitConverter.GetBytes(Length), 0, result, i, 4); i += 4;
            Array.Copy(BitConverter.GetBytes(Offset), 0, result, i, 4); i += 4;
            // Unused, so zero
            Array.Copy(BitConverter.GetBytes((int) 0), 0, result, i, 4); i += 4;
            return result;
        }

        /// <summary>
        /// Gets the block data with all prepended padding.
        /// </summary>
        /// <returns></returns>
        public byte[] GetDataWithPad()
        {
            List<byte> result = new List<byte>();
            for (int i = 0; i < Padsize; i++)
                result.Add(0);
            result.AddRange(Data);
            return result.ToArray();
        }

        /// <summary>
        /// Updates the data block from any separate data source.
        /// </summary>
        public virtual void UpdateDataBlock()
        {
        }

        #endregion

        #region Factories

        /// <summary>
        /// Factory method for creating a block from a buffer of data with the given typecodes.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="subcode"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        internal static CCBlock Create(Int16 code, Int16 subcode, byte[] buffer, UInt32 offset, int length)
        {
            // Return object
            if (code == CCFileBlock.FileBlockCode)
                return new CCFileBlock(code, subcode, buffer, offset, length);
            else
                return new CCBlock(code, subcode, buffer, offset, length);
        }

        #endregion

        #region Value locators

        /// <summary>
        /// Gets the value from the given position in the given type representation.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="type"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        internal string GetValue(int offset, string type, string format)
        {
            // Step 1: Prepare the result format
            // Empty string builds in default
            if (string.IsNullOrEmpty(format))
                format = "{0}";
            else
                format = "{0:" + format + "}";

            // Step 2: Parse the type information
            try
            {
                switch (type.ToUpperInvariant())
                {
                    case "BYTESIGNED":
                    case "BYTE":
                        return string.Format(CultureInfo.InvariantCulture, format, (sbyte) Data[offset]);
                    case "BYTEUNSIGNED":
                        return string.Format(CultureInfo.InvariantCulture, format, (byte) Data[offset]);

                    case "WORDSIGNED":
                    case "WORD":
                        return string.Format(CultureInfo.InvariantCulture, format, BitConverter.ToInt16(Data, offset));
                    case "WORDUNSIGNED":
                        return string.Format(CultureInfo.InvariantCulture, format, BitConverter.ToUInt16(Data, offset));

                    case "DWORDSIGNED":
                    case "DWORD":
                        return string.Format(CultureInfo.InvariantCulture, format, BitConverter.ToInt32(Data, offset));
                    case "DWORDUNSIGNED":
                        return string.Format(CultureInfo.InvariantCulture, format, BitConverter.ToUInt32(Data, offset));
                }
                return "<<<ERROR IN TYPE>>>";
            }
            catch (Exception exc)
            {
                return exc.Message;
            }
        }

        /// <summary>
        /// Saves the block's content to the provided file.
        /// </summary>
        /// <param name="fileName"></param>
        public virtual void Save(string fileName)
        {
            File.WriteAllBytes(fileName, Data);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Creates a data component for insertion into the block report.
        /// </summary>
        /// <returns></returns>
        protected virtual string CreateReportDataComponent()
        {
            // Two representations
            string result;
            int maxcount = 50;
            StringBuilder hex = new StringBuilder();
            StringBuilder text = new StringBuilder();
            bool usehex = false;
            // We run over at least the first 50 bytes (or all if less) 
            for (int i = 0; i < Math.Min(maxcount, Length); i++)
            {
                hex.Append(string.Format(CultureInfo.InvariantCulture, "{0:x2} ", Data[i]));
                if (!usehex)
                {
                    // Any non-ASCII data leads to hex presentation only
                    if (Data[i] < 32 || Data[i] > 127)
                        usehex = true;
                    text.Append((char) Data[i]);
                }
            }
            // Take the right representation
            if (usehex)
                result = hex.ToString();
            else
                result = text.ToString();
            // Possibly add suffix ...
            if (Length > maxcount)
                result += "...";
            return result;
        }

        /// <summary>
        /// Calculates the next alignment offset for the given original value and the current <see cref="Alignment"/>.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected UInt32 NextAlignment(UInt32 value)
        {
            if ((value % Alignment) == 0)
                return value;
            else
                return ((value + Alignment) / Alignment) * Alignment;
        }

        #endregion
    }
}
