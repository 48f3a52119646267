/*
 * Holds OEM identification for an NFC tag and converts it to and from a 128-byte layout.
 * LoadInternal reads two GUIDs, two machine codes, a production date and three text fields at a
 * running offset. ComposeHeaderData writes the header version and then the same fields into 126
 * bytes. ComposeHeader then appends a two-byte CRC of those bytes. Text is UTF-8: it is
 * zero-padded on write and has its NUL characters stripped on read.
 */
using ObvaVex.Utils;
using System;
using System.Text;

namespace ObvaVex.Commissioning.Mobile.DataModels.NFC
{
    public class OEMInfoNFCHeader : BaseNFCHeader, ICloneable
    {
        public const int OEM_ID_SIZE = 16;
        public const int MACHINE_CODE_SIZE = 16;
        public const int OEM_PRODUCTION_DATE_SIZE = 4;
        public const int OEM_FIELD_SIZE = 16;
        /// <summary>
        /// ReadStringValue and WriteStringAndValidate both use this encoding, so field limits count
        /// UTF-8 bytes, not characters.
        /// </summary>
        public static readonly Encoding Encoding = Encoding.UTF8;

        private const ushort CURRENT_HEADER_VERSION = 1;

        public static int Size { get { return 128; } }

        public Guid OEMId { get; set; }

        /// <summary>
        /// Gets the OEM id as the text that names its folder in the product paths.
        /// </summary>
        public string OEMIdString => OEMId.ToString();

        /// <summary>
        /// Gets the OEM id as the id object the NFC data decryptor is made with.
        /// </summary>
        public Guid OemIDObject => OEMId;

        public string MachineCode { get; set; }

        public Guid OvOEMId { get; set; }

        public string OvMachineCode { get; set; }

        public UInt32 OEMProductionDate { get; set; }

        public string OEMField1 { get; set; }

        public string OEMField2 { get; set; }

        public string OEMField3 { get; set; }

        public OEMInfoNFCHeader()
        {
            // This method's LoadInternal does not assign HeaderVersion, so this value is the one
            // ComposeHeaderData writes first.
            HeaderVersion = CURRENT_HEADER_VERSION;
        }

        private string ReadStringValue(byte[] readedBytes, int offset, int lenght)
        {
            // This removes every NUL character, not only the padding; for example, 16 bytes
            // holding "AB" and then 14 zero bytes decode to "AB".
            return Encoding.GetString(readedBytes.Slice(offset, lenght)).Replace("\0", string.Empty);

        }

        protected override bool LoadInternal(byte[] readedBytes, int offset, out string error)
        {
            error = null;
            // Reading starts at the OEM id; this method does not read the two version bytes that
            // ComposeHeaderData writes first.
            OEMId = new Guid(readedBytes.Slice(offset, OEM_ID_SIZE));
            offset += OEM_ID_SIZE;

            MachineCode = ReadStringValue(readedBytes, offset, MACHINE_CODE_SIZE);
            offset += MACHINE_CODE_SIZE;

            OvOEMId = new Guid(readedBytes.Slice(offset, OEM_ID_SIZE));
            offset += OEM_ID_SIZE;

            OvMachineCode = ReadStringValue(readedBytes, offset, MACHINE_CODE_SIZE);
            offset += MACHINE_CODE_SIZE;

            OEMProductionDate = BitConverter.ToUInt32(readedBytes.Slice(offset, OEM_PRODUCTION_DATE_SIZE), 0);
            offset += OEM_PRODUCTION_DATE_SIZE;

            OEMField1 = ReadStringValue(readedBytes, offset, OEM_FIELD_SIZE);
            offset += OEM_FIELD_SIZE;

            OEMField2 = ReadStringValue(readedBytes, offset, OEM_FIELD_SIZE);
            offset += OEM_FIELD_SIZE;

            OEMField3 = ReadStringValue(readedBytes, offset, OEM_FIELD_SIZE);
            offset += OEM_FIELD_SIZE;

            return true;
        }

        private int WriteStringAndValidate(string inputString, Array destinationArray, int offset, int headerFiledSize)
        {
            // A null string becomes an all-zero field. The check is on encoded bytes, so 16
            // characters that include a multi-byte UTF-8 character throw.
            var bytesArray = Encoding.GetBytes(inputString ?? string.Empty);
            if (bytesArray.Length > headerFiledSize)
            {
                throw new System.ApplicationException(string.Format("The string {0} in bytes is longer then {1}", inputString, headerFiledSize));
            }

            Array.Copy(bytesArray, 0, destinationArray, offset, bytesArray.Length);

            return offset + headerFiledSize;//Keep fixed header size - if string is shorter rest will be 0x00

        }

        public byte[] ComposeHeader()
        {
            byte[] headerArray = new byte[Size];
            byte[] headerDataArray = ComposeHeaderData();
            Array.Copy(headerDataArray, headerArray, headerDataArray.Length);
            // Only the first two bytes of the CRC are copied, into offsets 126 and 127, directly
            // after the data.
            Array.Copy(CalculateHeaderCrc(headerDataArray), 0, headerArray, headerDataArray.Length, 2);
            return headerArray;
        }

        private byte[] ComposeHeaderData()
        {
            // The layout is version 2, OEM id 16, machine code 16, Ov OEM id 16, Ov machine code
            // 16, date 4 and three fields of 16, which is 118 bytes; the last 8 bytes stay zero.
            byte[] headerArray = new byte[Size - 2];

            int offset = 0;
            Array.Copy(BitConverter.GetBytes(HeaderVersion), 0, headerArray, offset, 2);
            offset += 2;

            Array.Copy(OEMId.ToByteArray(), 0, headerArray, offset, OEM_ID_SIZE);
            offset += OEM_ID_SIZE;

            // Example: MachineCode starts at offset 18, and whatever its length, the next field
            // starts at 34.
            offset = WriteStringAndValidate(MachineCode, headerArray, offset, MACHINE_CODE_SIZE);

            Array.Copy(OvOEMId.ToByteArray(), 0, headerArray, offset, OEM_ID_SIZE);
            offset += OEM_ID_SIZE;

            offset = WriteStringAndValidate(OvMachineCode, headerArray, offset, MACHINE_CODE_SIZE);

            Array.Copy(BitConverter.GetBytes(OEMProductionDate), 0, headerArray, offset, OEM_PRODUCTION_DATE_SIZE);
            offset += OEM_PRODUCTION_DATE_SIZE;


            offset = WriteStringAndValidate(OEMField1, headerArray, offset, OEM_FIELD_SIZE);
            offset = WriteStringAndValidate(OEMField2, headerArray, offset, OEM_FIELD_SIZE);
            offset = WriteStringAndValidate(OEMField3, headerArray, offset, OEM_FIELD_SIZE);
            int reservedSize = Size - offset;
            offset += reservedSize;
            return headerArray;
        }

        public byte[] GetHeaderCrc()
        {
            // The data is rebuilt on each call, so a text field that is too long throws here as it
            // does in ComposeHeader.
            return CalculateHeaderCrc(ComposeHeaderData());
        }

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy; the properties declared here are value types
            // or strings, so setting them on the clone does not change the original.
            return MemberwiseClone();
        }

    }
}
