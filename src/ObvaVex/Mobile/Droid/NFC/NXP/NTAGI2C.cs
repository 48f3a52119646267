/*
 * Drives NTAG I2C tags with raw commands over one Android MifareUltralight connection. Get probes
 * the version and builds the object, the caller then connects it, and SectorSelect, Read, Write
 * and FastRead carry every higher operation. ReadEEPROM and WriteEEPROM split absolute page
 * numbers into a sector byte and an 8-bit block address, select the sector before each transfer
 * and end on sector 0. ProtectPlus, UnprotectPlus and GetProtectionPlus write and read the AUTH0,
 * ACCESS, PWD and PT_I2C pages of sector 0. Each command leaves its bytes in Command and its reply
 * in Answer, and NTAGVersion turns the version reply into an NTAGProduct.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using static System.Math;
using Android.Nfc.Tech;
using Android.Runtime;
using Java.Interop;
using ObvaVex.Mobile.NFC.NXP.Exceptions;
using ObvaVex.Utils;

namespace ObvaVex.Mobile.NFC.NXP {
    /// <summary>Library for reading and writing NTAG I2C Class 1 and Class 2 Plus tags.</summary>
    /// <remarks>
    /// Based on AN11854 rev 1.0 2017-09-27 and AN11874 rev 1.0 2017-09-25 (https://www.nxp.com/docs/en/application-note/AN11854.pdf)
    /// </remarks>
    public class NTAGI2C : ITagTechnology {
        /// <summary>
        /// The MifareUltralight that every command passes through. Dispose sets it to null, and
        /// after that IsConnected reports false.
        /// </summary>
        private MifareUltralight _this;

        /// <summary>
        /// Default command timeout value
        /// </summary>
        public const int DEFAULT_COMMAND_TIMEOUT = 0x0014;
        /// <summary>
        /// Each NTAG I2C block is 4 Bytes (32 Bits)
        /// </summary>
        public const int BLOCK_SIZE = 0x004;
        /// <summary>
        /// User memory start address (Calculated by MifareUltralight.Transceive)
        /// </summary>
        public const int S0_USER_MEMORY_START = 0x004;
        /// <summary>
        /// User memory end address on NTAG I2C Class 1
        /// </summary>
        public const int S0_USER_MEMORY_END = 0x00E1;
        /// <summary>
        /// Maximum retries to read/write a block.
        /// </summary>
        public const int MAXIMUM_RETRY = 5;

        /// <summary>
        /// The sector this object last selected on the tag. SectorSelect sends nothing when it
        /// already matches, and Connect and Close reset it to 0.
        /// </summary>
        private byte CurrentSector { get; set; }
        /// <summary>
        /// Timeout used only for the sector-select step. The constructor sets it to
        /// DEFAULT_COMMAND_TIMEOUT, and nothing else in the class changes it.
        /// </summary>
        private int SectorSelectTimeout { get; set; }
        
        /// <summary>
        /// Contains the last answer received from the tag
        /// </summary>
        public byte[] Answer { get; private  set; }

        /// <summary>
        /// Contains the last command sent to the tag
        /// </summary>
        public byte[] Command { get; private set; }
        /// <summary>
        /// Contains the NTAG I2C product version
        /// </summary>
        public NTAGProduct Product { get; private set; }

        /// <summary>
        /// Contains the NTAG I2C SRAM block address according to the Product type
        /// </summary>
        public byte SRAMSector { get; private set; }

        /// <summary>
        /// Identifies the tag before wrapping it. It opens its own MifareUltralight connection,
        /// sends the version request, closes again, and returns an unconnected NTAGI2C only for
        /// NTAG_I2C_1k, NTAG_I2C_2k or NTAG_I2C_2k_Plus, so the caller must call Connect on the
        /// result. Any other product, or any exception during the probe, returns null.
        /// </summary>
        public static NTAGI2C Get(Android.Nfc.Tag tag) {
            MifareUltralight MifareUL = MifareUltralight.Get(tag);
            MifareUL.Timeout = DEFAULT_COMMAND_TIMEOUT;
            try {
                MifareUL.Connect();

                // 0x60 to get version information from NTAG I2C on Sector 0
                byte[] params_get_version = { 0x60 };
                byte[] version_info = MifareUL.Transceive(params_get_version);
                // NTAGVersion indexes bytes 1 to 7 of the reply, so a reply shorter than eight
                // bytes throws IndexOutOfRangeException and lands in the catch below.
                NTAGProduct product = new NTAGVersion(version_info).Product;

                // The probe connection is closed on success as well as on failure, so the returned
                // object always starts disconnected.
                MifareUL.Close();

                // MTAG products and Unknown match no case, fall through the switch and reach the
                // null return.
                switch (product) {
                    case NTAGProduct.NTAG_I2C_1k:
                    case NTAGProduct.NTAG_I2C_2k:
                    case NTAGProduct.NTAG_I2C_2k_Plus:
                        // SRAMSector is 1 for NTAG_I2C_2k and 0 for the other two products;
                        // ReadSRAMBlock selects it before it reads pages 0xF0 to 0xFF.
                        return new NTAGI2C(tag) {
                            Product = product,
                            SRAMSector = product == NTAGProduct.NTAG_I2C_2k ? (byte)0x01 : (byte)0x00
                        };
                }
            }
            catch (System.Exception ex) {
                MifareUL.Close();
            }
            return null;
        }

        /// <summary>
        /// Helper function to convert offset to NTAG I2C Block
        /// </summary>
        public static int GetPageAddress(int byteOffset) {
            // Example: byte offset 10 gives 10 / 4 = 2, plus 4, which is page 6. Offsets 8 to 11
            // all map to that same page.
            return (byteOffset / BLOCK_SIZE) + S0_USER_MEMORY_START;
        }

        /// <summary>
        /// Helper function to convert offset to the first and last NTAG I2C Block
        /// </summary>
        public static void GetBlocksAbsoluteAddress(int byteOffset, int bytesCount, out int startBlock, out int endBlock) {
            // Worked example: offset 6 with 5 bytes gives startBlock = 6 / 4 + 4 = 5.
            startBlock = (byteOffset / BLOCK_SIZE) + S0_USER_MEMORY_START;
            if (byteOffset % BLOCK_SIZE != 0) {
                // Widen the count by the offset into the first block so the span starts on a block
                // boundary: 5 + 6 % 4 = 7.
                bytesCount += (byteOffset % BLOCK_SIZE);
            }

            if (bytesCount % BLOCK_SIZE != 0) {
                // Round up to whole blocks, so 7 becomes 8.
                bytesCount += BLOCK_SIZE - (bytesCount % BLOCK_SIZE);
            }

            // 8 / 4 = 2 blocks, so endBlock = 5 + 2 - 1 = 6, which covers user-memory bytes 4 to
            // 11.
            endBlock = startBlock + (bytesCount / BLOCK_SIZE) - 1;
        }

        /// <summary>
        /// Only wraps the tag and sends nothing until Connect. Product stays Unknown and SRAMSector
        /// stays 0 unless Get's initializer sets them, so built this way the EEPROM and protection
        /// methods throw.
        /// </summary>
        public NTAGI2C(Android.Nfc.Tag tag) {
            this._this = MifareUltralight.Get(tag);
            this.SectorSelectTimeout = DEFAULT_COMMAND_TIMEOUT;
            this._this.Timeout = DEFAULT_COMMAND_TIMEOUT;
            this.CurrentSector = 0x00;
        }

        /// <summary>
        /// Selects the Sector block on the NTAG I2C to allow read/write later.
        /// </summary>
        public void SectorSelect(byte sector) {
            // The cached value is used as it is: if it already holds the requested sector, no
            // command is sent.
            if (this.CurrentSector == sector) {
                return;
            }

            // Sector Escape
            this.Command = new byte[] { 0xC2, 0xFF };
            // First step of the two-step select. An exception here reaches the caller, and
            // CurrentSector is left unchanged.
            this._this.Transceive(Command);

            // Sector Select
            this.Command = new byte[] { sector, 0x00, 0x00, 0x00 };
            this._this.Timeout = this.SectorSelectTimeout;
            // Every exception from this step is swallowed, not only the missing reply.
            try { this._this.Transceive(Command); }
            catch (Exception eex) {
                // Sector Changed do not respond!
            }
            // Restored even when the select step threw, because that exception is caught above.
            this._this.Timeout = DEFAULT_COMMAND_TIMEOUT;

            // Recorded after both steps, so later calls for the same sector send nothing.
            this.CurrentSector = sector;
        }

        /// <summary>
        /// Writes some data into the NTAG I2C block page.
        /// </summary>
        /// <param name="data">New data to be written to the NTAG I2C</param>
        /// <param name="blockNr">Block address where the data will be written</param>
        private void Write(byte[] data, byte blockNr) {
            // Answer is cleared because the write reply is not kept. data must hold at least four
            // bytes, since indices 0 to 3 are copied into Command.
            this.Answer = new byte[0];
            this.Command = new byte[BLOCK_SIZE + 2];

            // https://www.nxp.com/docs/en/application-note/AN11854.pdf row 438 (6.8.2 Write command)
            // https://www.nxp.com/docs/en/data-sheet/NT3H2211_2111.pdf ROW 1487 (9.6 Fast Read command)
            // Command code 0xA2 byte
            this.Command[0] = 0xA2;
            // Block address byte
            this.Command[1] = blockNr;
            // Data bytes 0..3
            this.Command[2] = data[0];
            this.Command[3] = data[1];
            this.Command[4] = data[2];
            this.Command[5] = data[3];

            // Tries up to MAXIMUM_RETRY times, with a TaskUtils.Delay(100) pause between
            // attempts. After five failed attempts the last exception reaches the caller.
            int retry = 0;
            while(retry < MAXIMUM_RETRY) {
                try {
                    this._this.Transceive(this.Command);
                }catch(Exception wrEx) {
                    // If something occurs on the I2C transmission (like I2C Lock) retry to send command.
                    ++retry;
                    if (retry >= MAXIMUM_RETRY)
                        throw;
                    TaskUtils.Delay(100);
                    continue;
                }
                // The reply is not inspected: any Transceive call that returns ends the loop.
                break;
            }          
        }

        /// <summary>
        /// Reads the NTAG I2C block page.
        /// </summary>
        /// <param name="blockNr">Block address for read.</param>
        /// <returns>4 Bytes (1 block) of the NTAG I2C.</returns>
        private byte[] Read(byte blockNr) {
            // https://www.nxp.com/docs/en/data-sheet/NT3H2211_2111.pdf ROW 1382 (9.2 Read command)
            this.Command = new byte[] { 0x30, blockNr };
            int retry = 0;
            this.Answer = new byte[0];
            // Loops while no answer has arrived, and each exception adds a retry and a pause.
            // After five failures Answer is still the empty array, which GetProtectionPlus tests
            // by its length.
            while (this.Answer.Length == 0 && retry < MAXIMUM_RETRY) {
                try {
                    this.Answer = this._this.Transceive(this.Command);
                }
                catch (Exception ex) {
                    ++retry;
                    TaskUtils.Delay(100);
                }
            }
            return this.Answer;
        }

        /// <summary>
        /// Does a fast read on the NTAG I²C - Class 1/2. Fast read does not apply NFC
        /// countermeasures (RF collision avoidance) between blocks.
        /// </summary>
        /// <param name="startAddress">Start address for reading</param>
        /// <param name="endAddress">End address to stop reading</param>
        /// <returns></returns>
        private byte[] FastRead(byte startAddress, byte endAddress) {
            // Start and end pages are both inclusive and lie within the current sector. For
            // example, 0xF0 to 0xFF is 16 pages, which is 64 bytes.
            this.Command = new byte[] { 0x3A, startAddress, endAddress };
            // Set greater timeout for Fast Read 256 bytes
            this._this.Timeout = 500;
            int retry = 0;
            this.Answer = new byte[0];
            // Same retry rule as Read: after five exceptions the empty array is returned.
            while (this.Answer.Length == 0 && retry < NTAGI2C.MAXIMUM_RETRY) {
                try {
                    this.Answer = this._this.Transceive(this.Command);
                } catch (Exception ex) {
                    ++retry;
                    TaskUtils.Delay(100);
                }
            }
            // The timeout goes back to the default even when every attempt failed, because the
            // loop then exits normally.
            this._this.Timeout = DEFAULT_COMMAND_TIMEOUT;

            return this.Answer;
        }

        /// <summary>
        /// Does a fast read on the NTAG I²C - Class 1/2 SRAM buffer Pass-through interface.
        /// </summary>
        public byte[] ReadSRAMBlock() {
            // Leaves the tag on SRAMSector and records that in CurrentSector, so the next EEPROM
            // read or write or register read selects its own sector again.
            this.Answer = new byte[0];

            // Set SRAM Sector on TAG
            this.SectorSelect(this.SRAMSector);

            // On ACR122 Reader a "Fast Read" (FAST_READ - 0x3A) is required to
            // read SRAM buffer properly. Why? I am not sure, but Samsung Reader
            // accepts ReadBlock (READ_BLOCK - 0x30), while ACR122 doesn't.

            // Read SRAM Buffer
            this.Answer = this.FastRead(0xF0, 0xFF);
            
            return this.Answer;
        }

        /// <summary>
        /// Performs password authentication feature, which provides basic protection for NTAG I2C. Password authentication into write access is mandatory before configuring AUTH0 page.
        /// </summary>
        /// <param name="pwd">The 4 byte long password.</param>
        /// <returns>
        /// The password authentication acknowledge (PACK), 2 byte long. 
        /// </returns>
        /// <remarks>
        /// NTAG_I2C_1K and NTAG_I2C_2K does not support Password authentication.
        /// </remarks>
        public byte[] PwdAuth(byte[] pwd) {
            // https://www.nxp.com/docs/en/data-sheet/NT3H2211_2111.pdf ROW 1428 (9.5 PWD_AUTH command)
            // Command code 0x1B byte
            this.Command = new byte[] { 0x1B, pwd[0], pwd[1], pwd[2], pwd[3] };
            // Has no product check and no catch, so a rejected password reaches the caller as the
            // Transceive exception. pwd must hold four bytes. AuthenticatePlus adds the product
            // gate.
            this.Answer = this._this.Transceive(this.Command);

            return this.Answer;
        }

        /// <summary>
        /// Writes a block of bytes to NTAG I2C EEPROM user memory.
        /// </summary>
        /// <param name="startPageAddr">The start block of the EEPROM (Register absolute address).</param>
        /// <param name="data">The data blocks that will be written.</param>
        /// <exception cref="System.FormatException">Thrown when sector 1 and beyond are tried to be accessed. (Not supported)</exception>
        /// <exception cref="System.IO.IOException">Data with longer lenght than the product memory size cannot be written.</exception> 
        public void WriteEEPROM(int startPageAddr, byte[] data, Action<int> onProgress = default(Action<int>)) {
            // Both ends go through FixPageAddress with the absolute flag, which throws
            // NotSupportedException unless Product is NTAG_I2C_2k_Plus.
            int _startPageAddr = FixPageAddress(startPageAddr, true);
            // Example: start 0xE0 with 16 bytes gives 0xE0 + 4 - 1 = 0xE3, which is above 0xE1 and
            // becomes 0xE3 + 30 = 0x101. Its high byte 0x100 passes the sector test below.
            int _endPageAddr = FixPageAddress(startPageAddr + data.Length / BLOCK_SIZE - 1, true);// Absolute address.
            // On Class 1 and Class 2 there is only one Memory Sector which is "0". The following checking only applies to Class 2 Plus.
            if((_startPageAddr & 0xFF00) > 0x0100 || (_endPageAddr & 0xFF00) > 0x0100)
                throw new System.FormatException(Mobile.Resources.MobileStrings.SectorNotSupportedException);

            // (int)Product is the capacity in bytes, for example 1912 for NTAG_I2C_2k_Plus. Longer
            // data is rejected before anything is sent, and the next check also adds in the start
            // offset.
            if ((int)this.Product < data.Length)
                throw new System.IO.IOException(Mobile.Resources.MobileStrings.DataTooLongException);

            // Check if start address is valid
            if (((startPageAddr - S0_USER_MEMORY_START) * BLOCK_SIZE + data.Length) > (int)this.Product)
                throw new System.IO.IOException(Mobile.Resources.MobileStrings.PageFaultException);

            // Walks one block per four bytes and splits each absolute page into a sector (high
            // byte) and a block (low byte). For example, 0x101 gives sector 1, block 0x01.
            int CurrentPageAddress = _startPageAddr;
            for (int i = 0; i < data.Length; i += BLOCK_SIZE) {
                byte[] SubData = data.Slice(i, BLOCK_SIZE);
                byte Sector = (byte)((CurrentPageAddress & 0xFF00) >> 8);
                byte BlockAddress = (byte)(CurrentPageAddress & 0x00FF);
                // SectorSelect sends nothing while the sector stays the same, so only a crossing
                // into another sector costs extra commands.
                SectorSelect(Sector);
                Write(SubData, BlockAddress);
                // Progress reports the bytes written so far: 4, 8, 12 and so on.
                onProgress?.Invoke(i + BLOCK_SIZE);
                // The next page goes through FixPageAddress without the absolute flag, so only
                // sector-0 pages above 0xE1 jump. For example, 0xE1 + 1 = 0xE2 becomes 0x100,
                // which is sector 1, block 0.
                CurrentPageAddress = FixPageAddress(CurrentPageAddress + 1);
            }
            // Reached only when every block completed without an exception; otherwise the tag
            // stays on the last selected sector.
            SectorSelect(0);
        }


        /// <summary>
        /// Read all the content of the NTAG I2C EEPROM.
        /// </summary>
        public byte[] ReadEEPROM(int absStart,int absEnd, Action<int> onProgress = default(Action<int>)) {
            // Maximum Bytes per Response = 256 - 4 (HEADER) - 2 (CRC_A) = 250 bytes.
            int MAXIMUM_BYTES_PER_READ = (_this.MaxTransceiveLength - 2) / BLOCK_SIZE;
            
            // Both bounds are absolute pages and both are included. FixPageAddress with the
            // absolute flag throws unless Product is NTAG_I2C_2k_Plus.
            int startAddress = FixPageAddress(absStart, true);
            int endAddress = FixPageAddress(absEnd, true);
            int CurrentStartAddress = startAddress;

            // Collects every chunk in order, and the returned array is their concatenation.
            List<byte> data = new List<byte>();

            // Runs until the chunk start passes the end page.
            while (CurrentStartAddress <= endAddress) {
                // This position means 250/4 = 62.5 because we need round it to 62 to avoid 
                // surpass maximum lenght. (If round to 63, will throw 0x09 NFC Pacakge Length Error).
                int CurrentEndAddress = FixPageAddress(CurrentStartAddress + MAXIMUM_BYTES_PER_READ - 1);

                // Fix for bigger pages
                if (CurrentEndAddress > endAddress) {
                    // The last chunk is clipped to the requested end page.
                    CurrentEndAddress = endAddress;
                }

                // Set the same sector for every loop.
                if ((CurrentStartAddress & 0xFF00) != (CurrentEndAddress & 0xFF00)) {
                    if (Product != NTAGProduct.NTAG_I2C_2k_Plus)
                        throw new NotSupportedException($"{ Product } TAG type is not supported.");
                    // A chunk that would cross from sector 0 into sector 1 is cut at 0xE1. The
                    // next start, FixPageAddress(0xE2), is then 0x100, which is sector 1, block 0.
                    CurrentEndAddress = S0_USER_MEMORY_END;
                }

                // Set sector on TAG
                SectorSelect((byte)((CurrentStartAddress & 0xFF00) >> 8));

                // Unable to use LINQ for some reason
                byte[] result = FastRead((byte)(CurrentStartAddress & 0x00FF), (byte)(CurrentEndAddress & 0x00FF));
                // result is the empty array when FastRead used up its retries; the read then
                // stops with an exception.
                if (result.Length == 0)
                    throw new System.IO.IOException("Fast read returned no data.");
                data.AddRange(result);
                // Progress counts bytes gathered so far, not pages.
                onProgress?.Invoke(data.Count);

                // Moves past the chunk. The same +30 jump applies when the next page is 0xE2 in
                // sector 0.
                CurrentStartAddress = FixPageAddress(CurrentEndAddress + 1);
            }

            // Reached only if no exception occurred, and it leaves the tag on sector 0.
            SectorSelect(0);
            return data.ToArray();
        }

        /// <summary>
        /// Detects TAG authentication status
        /// </summary>
        public AuthStatus ObtainAuthStatus() {
            // Queries the tag only for NTAG_I2C_1k and NTAG_I2C_2k_Plus; NTAGVersion also maps the
            // 1k Plus version to NTAG_I2C_1k. NTAG_I2C_2k and every other value return
            // NotProtected without any tag traffic.
            if (Product == NTAGProduct.NTAG_I2C_1k || Product == NTAGProduct.NTAG_I2C_2k_Plus)
                return this.GetProtectionPlus();
            return AuthStatus.NotProtected;
        }

        /// <summary>
        /// Processes TAG authentication
        /// </summary>
        public bool Auth(byte[] pwd, AuthStatus authStatus) {
            // Maps each status to one action. SetPwdRequired protects from Capability_Container
            // (AUTH0 byte 0x03), SetNotRequired unprotects, and the four protected states
            // authenticate. Any other status, and a finished protect or unprotect, returns true;
            // exceptions from ProtectPlus and UnprotectPlus are not caught here.
            if (authStatus == AuthStatus.SetPwdRequired)
                this.ProtectPlus(pwd, NTAGI2CRegister.Capability_Container);
            else if (authStatus == AuthStatus.SetNotRequired)
                this.UnprotectPlus();
            else if (authStatus == AuthStatus.ProtectedCanAuth ||
                     authStatus == AuthStatus.ProtectedCanDeauth ||
                     authStatus == AuthStatus.ProtectedCanAccess ||
                     authStatus == AuthStatus.ProtectedCanNotAccess) {
                // Returns false when the PACK answer is shorter than two bytes, or when
                // AuthenticatePlus throws, NotPlusTagException included.
                try {
                    // Has to respond with (PACK)
                    if (AuthenticatePlus(pwd).Length < 2)
                        return false;
                }
                catch (Exception ex) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Performs password authentication feature, which provides basic protection for NTAG I2C. Password authentication is mandatory before configuring AUTH0 page.
        /// </summary>
        /// <param name="pwd">The 4 byte long password.</param>
        /// <returns>The password authentication acknowledge (PACK).</returns>
        public byte[] AuthenticatePlus(byte[] pwd) {
            // Same product gate as ObtainAuthStatus, but it throws NotPlusTagException instead of
            // skipping the tag.
            if (this.Product != NTAGProduct.NTAG_I2C_1k && this.Product != NTAGProduct.NTAG_I2C_2k_Plus)
                throw new NotPlusTagException(Mobile.Resources.MobileStrings.AuthOperationNotSupportedException);
            return this.PwdAuth(pwd);
        }

        /// <summary>
        /// Protection is meant to reject NFC access to memory above a certain Block/Page.
        /// If this protection is activated, NFC write access to memory is denied.
        /// </summary>
        /// <param name="pwd">The 4 byte long password.</param>
        public void ProtectPlus(byte[] pwd, NTAGI2CRegister startAddr) {
            // One four-byte buffer is reused for every register. Write copies it into Command at
            // once, so refilling it does not change an earlier write.
            byte[] _return = new byte[4];
            // Other products get a plain Exception here, unlike the NotPlusTagException that
            // AuthenticatePlus throws.
            if (this.Product != NTAGProduct.NTAG_I2C_1k && this.Product != NTAGProduct.NTAG_I2C_2k_Plus)
                throw new System.Exception(Mobile.Resources.MobileStrings.AuthOperationNotSupportedException);

            // https://www.nxp.com/docs/en/application-note/AN11854.pdf row 1555

            // 1. Write the selected password to the PWD Configuration field by using 229.
            //    It is recommended to use a random value for the password.
            //    ATTENTION make sure not to cause an overflow of the EEPROM writing cycle counter.
            //    Writing only the amount of data changed is recommended.
            this.SectorSelect(0); // REMARK: this request must not be addressed to Sector Register.

            // 1. Write data on PWD Configuration (229)
            Write(pwd, (byte)NTAGI2CRegister.PWD);

            // 2. Write AUTHLIM value and CFGLCK bit (Always=0)
            byte Access = 0;
            byte AUTHLIM = 0;
            /*
             Fill the AUTHLIM and CFGLCK as processed by Write Page operation.
             REMARK: Before changing the AUTH0 page, make sure to have written the password
             at Pag.229 or Sector 0 Reg.245 otherwise you could fully lock
             yourselves out of it.
             */
            Access |= 0x80;         // Bit #7: NFC_PROT = 0b1
            Access |= 0x00;         // Bit #5: NFC_DIS_SEC1 = 0b0
            // ACCESS byte 0 ends up as 0x80 | 0x00 | 0 = 0x80, which GetProtectionPlus reads back
            // as NFC_PROT set.
            Access |= AUTHLIM;      // Bit #0 to #2: AUTH_LIM = 0b000 (Reset value)
            _return[0] = Access;    // Least Significant Byte.
            _return[1] = 0x00;      // Intermediary Byte.
            _return[2] = 0x00;      // Intermediary Byte.
            _return[3] = 0x00;      // Most Significant Byte.
            // Write in register
            Write(_return, (byte)NTAGI2CRegister.ACCESS);

            // 3. Write PT configuration.
            byte PT_I2C = 0;
            byte PT_I2C_PROT = 0;
            /*
             Fill the PT_I2CPROT bits as processed by Write Page operation.
             REMARK: the only user relevant information here is the required protection.
             Make sure:
             not to write any other/RFU bits
             not to change the I2C_CLOCK bit
             not to change the Fixed Bits (IC_TYPE) at bit 0,1
             a list of possible pass-through access available combinations is
             given in Chapter 11
             */
            PT_I2C |= 0x00;       // Bit #4: Fixed Bit = 0h
            // PT_I2C byte 0 ends up as 0x04, the SRAM_PROT bit that GetProtectionPlus tests.
            PT_I2C |= 0x04;       // Bit #2: SRAM_PROT = 0b1
            PT_I2C |= PT_I2C_PROT;// Bit #0: I2C_PROT = 0b0 *High security level* 
                                    // Exchmple: 6h //0b110 *Low level of securit* NFC accesses SRAM allowed, I2C_PROT = 0b0  Write protection enabled for Pag.227-230 and Pag.231
            _return[0] = PT_I2C;    // Least Significant Byte.
            _return[1] = 0x00;      // Intermediary Byte.
            _return[2] = 0x00;      // Intermediary Byte.
            _return[3] = 0x00;      // Most Significant Byte.
                                    // Write PT_I2C for PT_I2CPROT
            Write(_return, (byte)NTAGI2CRegister.PT_I2C);

            // 4. Write AUTH0 value (Start address of memory protection => UserMemoryStart)
            _return[0] = 0x00;      // Least Significant Byte.
            _return[1] = 0x00;      // Intermediary Byte.
            _return[2] = 0x00;      // Intermediary Byte.
            // startAddr goes into byte 3, the byte GetProtectionPlus compares with 0xEB. With
            // Capability_Container that byte is 0x03, so a later check sees 3 ≤ 0xEB with both
            // bits set and returns ProtectedCanNotAccess.
            _return[3] = (byte)startAddr; // Most Significant Byte.
            Write(_return, (byte)NTAGI2CRegister.AUTH0);
        }

        /// <summary>
        /// Allows to disable the password authentication.
        /// </summary>
        public void UnprotectPlus() {
            // Same reused buffer and the same product gate as ProtectPlus.
            byte[] _return = new byte[4];
            if (this.Product != NTAGProduct.NTAG_I2C_1k && this.Product != NTAGProduct.NTAG_I2C_2k_Plus)
                throw new System.Exception(Mobile.Resources.MobileStrings.AuthOperationNotSupportedException);

            this.SectorSelect(0); // REMARK: this request must not be addressed to Sector Register.
            /*
             To disable the Password Protection Mode available on NTAG I2C plus,
             follow further below sequence:

             1. Write “0x000000FF” in AUTH0.
             2. Write “0xFFFFFFFF” into PWD Config Register (Page 86/Reg.245=)
                in case password authentication was implemented, otherwise
                write 0x00000000 value into PWD Config
             3. Write “0x00000000” to ACCESS register (Page 85/Reg.244)
             4. Write "0x00000000" into PT_I2C Config Register (Page 87/Reg.247)
             */

            // 1. Write AUTH0 value
            _return[0] = 0x00;              // Least Significant Byte.
            _return[1] = 0x00;              // Intermediary Byte.
            _return[2] = 0x00;              // Intermediary Byte.
            // Byte 3 = 0xFF is above 0xEB, so a later GetProtectionPlus returns
            // NotProtectedButCanSet.
            _return[3] = 0xFF;              // Most Significant Byte.
            this.Write(_return, (byte)NTAGI2CRegister.AUTH0);

            // 2. Write 0xFFFFFFFF value
            _return[0] = 0xFF;              // Least Significant Byte.
            _return[1] = 0xFF;              // Intermediary Byte.
            _return[2] = 0xFF;              // Intermediary Byte.
            _return[3] = 0xFF;              // Most Significant Byte.
            this.Write(_return, (byte)NTAGI2CRegister.PWD);

            // 3. Write zeros on ACCESS
            _return[0] = 0x00;              // Least Significant Byte.
            _return[1] = 0x00;              // Intermediary Byte.
            _return[2] = 0x00;              // Intermediary Byte.
            _return[3] = 0x00;              // Most Significant Byte.
            this.Write(_return, (byte)NTAGI2CRegister.ACCESS);

            // 4. Write zeros on PT_I2C
            _return[0] = 0x00;              // Least Significant Byte.
            _return[1] = 0x00;              // Intermediary Byte.
            _return[2] = 0x00;              // Intermediary Byte.
            _return[3] = 0x00;              // Most Significant Byte.
            this.Write(_return, (byte)NTAGI2CRegister.PT_I2C);
        }

        /// <summary>
        /// Detects the Password Protection bits of the tag.
        /// </summary>
        public AuthStatus GetProtectionPlus() {
            // To get NTAG I2C protection mode status, follow further below sequence:
            // 1. Check AUTH0 value where application of password protection is defined.
            //      AUTH0 == 0x04 or AUTH0 == 0x03, then protection is enabled.
            // 2. Check PT_I2C.I2C_PROT bit where read only software protection is defined.
            //      If "0", then user can set password.
            // Using a most simple Write/Read protection feature, the application designer may easily control the level of write
            // and/or read access on any block area, with a pre-defined starting memory location AUTH0.
            //
            // Absolute Address per User Memory Start Page
                                                        // AUTH0 > = 4 (0x04) Web server: Redirect to Login Web page
                                                        // AUTH0 < = 4 (0x03) Public web server => No security for web content control, as Login Web page is not existing.
                                                        // AUTH0 = 227 Equal to PACK byte[0], PACK byte[1] and RFU[0] password authentication is not configured.
                                                        // When PT_I2C = < 3 and AUTH0 < ReadProtectBeginPage and ReadProtectBeginPage < 255 => "Read protection"
                                                        // After a power-cycle, protection mode is disabled.

            // Default password = 00000000

            //6.2.1. Configuration registers
            //Reset Value = 0xFF for AUTH0
            //Reset Value = 0xFF FF FF FF for PWD
            //Reset Value = 0x00 for PACK
            //Reset Value = 0x03 for I2C_Clock_stretching (CS)
            //Volatile registers

            // There are 247 Registers total.
            
            // AUTH0. RW.Rst: FFh.EEPROM. Contains page address from which on password verification is required.Reg.227.WO	FFh	Http: “Connection failure”.
            // ACCESS. RW.Rst: FFh.EEPROM. User CCFG.Reg 228.RW	FFh	Http: “Connection failure”.
            // PWD.     R.Rst: 00h . EEPROM . No read Access. 00h for all 4 bytes Reg.229.RW	FFh	Http: “Connection failure”.
            // PACK.    R.Rst: 00h . EEPROM.  User CFG . No read Access. 00h for all 4 bytes Reg.230.RW	FFh	Http: “Connection failure”.
            // PT_I2C. RW . Rst: 00h . EEPROM . ST registers control inter pass-through mode. Reg.231.WO	FFh	Http: “Connection failure”.
            // I2C SLAVE ADDRESS: 55h, connection failure.

            try {
                // Set sector on TAG 0x00
                this.SectorSelect(0x00);

                // Get AUTH0 Configuration 
                // Reserved Bytes [00h][00h][00h] + End Memory Sector (FFh / 04h / 03h)
                byte[] registerAuth0 = this.GetAuth0Register();
                // Reached when Read used up its retries and returned the empty array. The status
                // then depends only on ReadSRAMBlock: ProtectedCanAccess if it returns,
                // ProtectedCanNotAccess if it throws.
                if (registerAuth0 != null && registerAuth0.Length < 4) {
                    // Double check if the card is blank or is not accesible by pass-through!
                    try { this.ReadSRAMBlock(); return AuthStatus.ProtectedCanAccess; }
                    catch (Exception pEx) { }

                    return AuthStatus.ProtectedCanNotAccess;
                }

                // Byte 3 of the AUTH0 reply decides. Values 0x00 to 0xEB go on to the bit checks,
                // and higher values, such as the 0xFF that UnprotectPlus writes, give
                // NotProtectedButCanSet.
                if ((registerAuth0[3] & 0xFF) <= 0xEB) { // Value up to 235 for writting.

                    // Protection is enabled by PT_I2C bit 2 I2C_PROT and AUTH0 0x03 - 0xEB AUTH0.
                    //      => Protected.

                    // Memory protection status real output. See tables in AN11854
                    byte[] registerAccess = this.GetAccessRegister();
                    // An empty ACCESS or PT_I2C answer throws when indexed, and the outer catch
                    // handles it.
                    byte[] registerPT_I2C = this.GetPTI2CRegister();
                    // Truth table on ACCESS bit 7 (NFC_PROT) and PT_I2C bit 2 (SRAM_PROT): 1/1
                    // gives ProtectedCanNotAccess, 1/0 ProtectedCanAccess, 0/1 ProtectedCanDeauth
                    // and 0/0 ProtectedCanAuth. These cover every combination, so the later
                    // NotProtectedButCanSet return is reached only from the AUTH0 test.
                    if (((0x80 & registerAccess[0]) >> 7) == 0x01 && ((0x04 & registerPT_I2C[0]) >> 2) == 0x01) // Set Pass 0x81, PT 0x86 or 0x83 or 0x81
                        return AuthStatus.ProtectedCanNotAccess;
                    else if (((0x80 & registerAccess[0]) >> 7) == 0x01 && ((0x04 & registerPT_I2C[0]) >> 2) == 0x00) // Set Pass 0x80, PT 0x82 or 0x80
                        return AuthStatus.ProtectedCanAccess;
                    else if (((0x80 & registerAccess[0]) >> 7) == 0x00 && ((0x04 & registerPT_I2C[0]) >> 2) == 0x01) // Set Pass 0x01, PT 0x06 or 0x03 or 0x01
                        return AuthStatus.ProtectedCanDeauth;
                    else if (((0x80 & registerAccess[0]) >> 7) == 0x00 && ((0x04 & registerPT_I2C[0]) >> 2) == 0x00) // Set Pass 0x00, PT 0x02 or 0x00
                        return AuthStatus.ProtectedCanAuth;
                }

                // Not protected.
                return AuthStatus.NotProtectedButCanSet;
            }
            catch (Exception gpEx) {
            }

            // Any exception above, from the sector select, a read or an index, ends up here. The
            // result is ProtectedCanAccess if the SRAM read succeeds and None otherwise.
            try { this.ReadSRAMBlock(); return AuthStatus.ProtectedCanAccess; }
            catch (Exception e) { } // In case the app attempted to read the authentication info with a protected or not initialized TAG

            // The error HTTP: could not connect will arrive if the authentication info and the PT_I2C register is not present.
            return AuthStatus.None;
        }

        /// <summary>
        /// Get the content of the AUTH0 register (227)
        /// </summary>
        public byte[] GetAuth0Register() {
            // Each register getter selects sector 0 itself, which sends nothing when sector 0 is
            // already selected, because these registers sit at 8-bit pages of sector 0. The result
            // is Read's answer, which is empty after five failures.
            this.SectorSelect(0x00);
            return this.Read((byte)NTAGI2CRegister.AUTH0);
        }

        /// <summary>
        /// Get the content of the Access register (228)
        /// </summary>
        public byte[] GetAccessRegister() {
            this.SectorSelect(0x00);
            return this.Read((byte)NTAGI2CRegister.ACCESS);
        }

        /// <summary>
        /// Get the content of the PT_I2C register (231)
        /// </summary>
        public byte[] GetPTI2CRegister() {
            this.SectorSelect(0x00);
            return this.Read((byte)NTAGI2CRegister.PT_I2C);
        }

        /// <summary>
        /// Any Product other than NTAG_I2C_2k_Plus throws, so ReadEEPROM and WriteEEPROM work only
        /// on that product. With the absolute flag, any page above 0xE1 gets 30 added; without it,
        /// only sector-0 pages (high byte zero) do. Examples: 0xE1 stays, 0xE2 becomes 0x100, and
        /// 0x105 stays 0x105 unless flagged absolute, when it becomes 0x123.
        /// </summary>
        private int FixPageAddress(int pageAddress, bool isAbsoluteAddress = false) {
            if (Product != NTAGProduct.NTAG_I2C_2k_Plus)
                throw new NotSupportedException($"{Product} TAG type is not supported.");

            if ((isAbsoluteAddress || (pageAddress & 0xFF00) == 0) && pageAddress > S0_USER_MEMORY_END)
                return pageAddress + 30;

            return pageAddress;
        }

        /// <summary>
        /// Indicates whether the underlying tag technology is connected.
        /// </summary>
        public bool IsConnected {
            // Reports false after Dispose has cleared _this; otherwise it returns the
            // MifareUltralight's own state.
            get {
                if (this._this == null)
                    return false;
                return this._this.IsConnected;
            }
        }

        public Android.Nfc.Tag Tag {
            get { return this._this.Tag; }
        }

        /// <summary>
        /// This and the other IJavaPeerable members forward to the wrapped MifareUltralight, so
        /// handles and JNI identity are those of that object.
        /// </summary>
        public IntPtr Handle {
            get { return this._this.Handle; }
        }

        public int JniIdentityHashCode {
            get { return this._this.JniIdentityHashCode; }
        }

        public JniObjectReference PeerReference {
            get { return this._this.PeerReference; }
        }

        public JniPeerMembers JniPeerMembers {
            get { return ((IJavaPeerable)this._this).JniPeerMembers; }
        }

        public JniManagedPeerStates JniManagedPeerState {
            get { return ((IJavaPeerable)this._this).JniManagedPeerState; }
        }

        public void Close() {
            this._this.Close();
            this.CurrentSector = 0x00;
        }

        public void Connect() {
            this._this.Connect();
            // Connect and Close both reset CurrentSector to 0. After reconnecting, SectorSelect(0)
            // sends nothing, while any other sector sends the escape and select steps.
            this.CurrentSector = 0x00;
        }

        public void Dispose() {
            // The null-conditional lets a second Dispose run without throwing.
            this._this?.Dispose();
            this._this = null;
        }

        public void SetJniIdentityHashCode(int value) {
            ((IJavaPeerable)this._this).SetJniIdentityHashCode(value);
        }

        public void SetPeerReference(JniObjectReference reference) {
            ((IJavaPeerable)this._this).SetPeerReference(reference);
        }

        public void SetJniManagedPeerState(JniManagedPeerStates value) {
            ((IJavaPeerable)this._this).SetJniManagedPeerState(value);
        }

        public void UnregisterFromRuntime() {
            this._this.UnregisterFromRuntime();
        }

        public void DisposeUnlessReferenced() {
            ((IJavaPeerable)this._this).DisposeUnlessReferenced();
        }

        public void Disposed() {
            ((IJavaPeerable)this._this).Disposed();
        }

        public void Finalized() {
            ((IJavaPeerable)this._this).Finalized();
        }
    }

    /// <summary>
    /// Represents the NTAG I2C product type as per NTAG I2C and NTAG I2C Plus documentation.
    /// </summary>
    public class NTAGVersion {
        /// <summary>
        /// Reference versions that Product compares against. Each array is parsed like a tag reply,
        /// so its byte 0 is not stored.
        /// </summary>
        public static readonly NTAGVersion NTAG_I2C_1k = new NTAGVersion(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x01, 0x01, 0x13, 0x03 });
        public static readonly NTAGVersion NTAG_I2C_1k_T = new NTAGVersion(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x02, 0x01, 0x13, 0x03 });
        public static readonly NTAGVersion NTAG_I2C_1k_V = new NTAGVersion(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x02, 0x00, 0x13, 0x03 });
        public static readonly NTAGVersion NTAG_I2C_2k = new NTAGVersion(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x01, 0x01, 0x15, 0x03 });
        public static readonly NTAGVersion NTAG_I2C_2k_T = new NTAGVersion(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x02, 0x01, 0x15, 0x03 });
        public static readonly NTAGVersion NTAG_I2C_2k_V = new NTAGVersion(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x02, 0x00, 0x15, 0x03 });
        public static readonly NTAGVersion NTAG_I2C_1k_Plus = new NTAGVersion(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x02, 0x02, 0x13, 0x03 });
        public static readonly NTAGVersion NTAG_I2C_2k_Plus = new NTAGVersion(new byte[] { 0x00, 0x04, 0x04, 0x05, 0x02, 0x02, 0x15, 0x03 });
        public static readonly NTAGVersion MTAG_I2C_1k = new NTAGVersion(new byte[] { 0x00, 0x04, 0x05, 0x07, 0x02, 0x02, 0x13, 0x03 });
        public static readonly NTAGVersion MTAG_I2C_2k = new NTAGVersion(new byte[] { 0x00, 0x04, 0x05, 0x07, 0x02, 0x02, 0x15, 0x03 });
        public static readonly NTAGVersion TNPI_6230 = new NTAGVersion(new byte[] { 0x00, 0x04, 0x05, 0x05, 0x01, 0x01, 0x15, 0x03 });
        public static readonly NTAGVersion TNPI_3230 = new NTAGVersion(new byte[] { 0x00, 0x04, 0x05, 0x05, 0x01, 0x01, 0x13, 0x03 });

        /// <summary>
        /// First byte of the NTAG version represents the vendor ID = 0x04 (NXP)
        /// </summary>
        public byte VendorID { get; private set; }

        /// <summary>
        /// Second byte of the NTAG version represents the Product Type = 0x04 (NTAG)
        /// </summary>
        public byte ProductType { get; private set; }

        /// <summary>
        /// Third byte of the NTAG version represents the Product Subtype = 0x05 (I2C)
        /// </summary>
        public byte ProductSubtype { get; private set; }

        /// <summary>
        /// Forth byte of the NTAG version represents the Product Major Version = 0x01 Class 1, 0x02 Class 2
        /// </summary>
        public byte MajorProductVersion { get; private set; }

        /// <summary>
        /// Fifth byte of the NTAG version represents the Product Minor Version = 0x01 Standard, 0x00 Flash/ VIVO
        /// </summary>
        public byte MinorProductVersion { get; private set; }

        /// <summary>
        /// Size of user memory as byte, to be interpreted as power of two, power = (data code - 10)
        /// </summary>
        /// <remarks>
        /// 0x12 = 1024 bytes
        /// 0x13 = 2048 bytes
        /// </remarks>
        public byte StorageSize { get; private set; }

        /// <summary>
        /// Protocol Type = ISO 14443-3 Compliant
        /// </summary>
        public byte ProtocolType { get; private set; }

        /// <summary>
        /// Get the NTAGProduct according to the NTAGVersion calculated.
        /// </summary>
        public NTAGProduct Product {
            get {
                // Checks run in order and the first Equals match wins. The T, V and 1k Plus
                // variants collapse onto NTAG_I2C_1k or NTAG_I2C_2k, and only the 2k Plus keeps
                // its own value. A version matching none, TNPI_6230 and TNPI_3230 included,
                // returns Unknown, which Get rejects.
                if (this.Equals(NTAG_I2C_1k))
                    return NTAGProduct.NTAG_I2C_1k;
                if (this.Equals(NTAG_I2C_2k))
                    return NTAGProduct.NTAG_I2C_2k;
                if (this.Equals(NTAG_I2C_1k_T))
                    return NTAGProduct.NTAG_I2C_1k;
                if (this.Equals(NTAG_I2C_2k_T))
                    return NTAGProduct.NTAG_I2C_2k;
                if (this.Equals(NTAG_I2C_1k_V))
                    return NTAGProduct.NTAG_I2C_1k;
                if (this.Equals(NTAG_I2C_2k_V))
                    return NTAGProduct.NTAG_I2C_2k;
                if (this.Equals(NTAG_I2C_1k_Plus))
                    return NTAGProduct.NTAG_I2C_1k;
                if (this.Equals(NTAG_I2C_2k_Plus))
                    return NTAGProduct.NTAG_I2C_2k_Plus;
                if (this.Equals(MTAG_I2C_1k))
                    return NTAGProduct.MTAG_I2C_1k;
                if (this.Equals(MTAG_I2C_2k))
                    return NTAGProduct.MTAG_I2C_2k;
                return NTAGProduct.Unknown;
            }
        }

        /// <summary>
        /// Creates a new NTAGVersion identification based on the byte array given.
        /// </summary>
        /// <param name="Data">The array of 8 bytes representing the NTAG Version.</param>
        public NTAGVersion(byte[] Data) {
            // Byte 0 of Data is skipped and the fields take bytes 1 to 7, so Data needs at least 8
            // bytes.
            VendorID = Data[1];
            ProductType = Data[2];
            ProductSubtype = Data[3];
            MajorProductVersion = Data[4];
            MinorProductVersion = Data[5];
            StorageSize = Data[6];
            ProtocolType = Data[7];
        }

        public override bool Equals(object other) {
            // The same object matches at once. Otherwise six fields are compared and ProtocolType
            // is left out, so two versions that differ only in their last byte are equal.
            if (this == other) return true;
            if (other.GetType() != typeof(NTAGVersion)) return false;

            var that = (NTAGVersion)other;

            if ((that.VendorID == this.VendorID) &&
                (that.ProductType == this.ProductType) &&
                (that.ProductSubtype == this.ProductSubtype) &&
                (that.MajorProductVersion == this.MajorProductVersion) &&
                (that.MinorProductVersion == this.MinorProductVersion) &&
                (that.StorageSize == this.StorageSize)) {
                return true;
            }

            return false;
        }

        public override int GetHashCode() => base.GetHashCode();
    }
}
