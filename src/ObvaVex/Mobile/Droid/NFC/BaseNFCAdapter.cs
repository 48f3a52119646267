/*
 * Reads, writes and password-protects NFC tags for Android, handling two tag technologies:
 * MifareUltralight tags through an NXP NTAGI2C wrapper and NfcV tags through Android's NfcV
 * handle. When Android reports a tag, OnTagDiscovered picks the technology, stores its handle in
 * basicTag, connects and then runs the subclass's pending-request hook. Read, ReadAll, Write and
 * Size branch on Tech to the helpers for each technology. Reads widen the requested byte range to
 * whole 4-byte blocks and ReadNfc trims the result back. Writes pad the data with zeros to 4-byte
 * alignment. Most failures come back as message strings instead of exceptions.
 */
using System;
using System.Linq;
using Android.Nfc;
using Android.Nfc.Tech;
using ObvaVex.Mobile.NFC.Contracts;
using ObvaVex.Mobile.NFC.Extensions;
using ObvaVex.Utils;

namespace ObvaVex.Mobile.NFC
{
    public abstract class BaseNFCAdapter : Java.Lang.Object, INFCSource, NfcAdapter.IReaderCallback
    {
        /// <summary>
        /// Handle for the current tag: an NTAGI2C, an NfcV or null. OnTagDiscovered closes and
        /// replaces it for each new tag.
        /// </summary>
        private ITagTechnology basicTag;

        public Tag Tag { get; private set; }

        public string TagId { get; private set; }

        /// <summary>
        /// False when there is no handle, because the null-conditional gives null and null is not
        /// equal to true.
        /// </summary>
        public bool IsConnected => basicTag?.IsConnected == true;

        public NXP.NTAGI2C NTAGI2C => basicTag as NXP.NTAGI2C;

        public IecNFCTech Tech { get; private set; }

        #region Reader
        public bool IsPasswordManagementAvailable()
        {
            if (NTAGI2C == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns true only for the four protected AuthStatus values listed below. The out status
        /// stays 0 when there is no NTAGI2C or it is not connected.
        /// </summary>
        public bool IsProtected(out AuthStatus authenticationStatus)
        {
            authenticationStatus = (AuthStatus)0;

            if (!this.IsPasswordManagementAvailable())
                return false;

            NXP.NTAGI2C ntag = NTAGI2C;

            if (!ntag.IsConnected)
                return false;

            authenticationStatus = ntag.ObtainAuthStatus();

            if (authenticationStatus == AuthStatus.ProtAutoDataMemFrom4 ||
                authenticationStatus == AuthStatus.ProtFullDataMemFrom4 ||
                authenticationStatus == AuthStatus.ProtAutoAllMem ||
                authenticationStatus == AuthStatus.ProtFullAllMem)
                return true;

            return false;
        }

        /// <summary>
        /// Throws AccessViolationException when the tag is unprotected, not connected or not an
        /// NTAGI2C, and ChangePassword and RemovePassword pass that exception on.
        /// </summary>
        public bool Authenticate(byte[] password)
        {
            if (this.IsProtected(out AuthStatus authenticationStatus))
                return this.NTAGI2C.Auth(password, authenticationStatus);
            else
                throw new AccessViolationException();
        }

        /// <summary>
        /// Makes the same Auth call as Authenticate but passes AuthStatus.Unprotected instead of
        /// the tag's status. It throws NullReferenceException when the tag has no NTAGI2C.
        /// </summary>
        public bool SetPassword(byte[] password) => this.NTAGI2C.Auth(password, AuthStatus.Unprotected);

        /// <summary>
        /// When the current password fails, returns false without writing the new one. The out flag
        /// tells the caller which step failed.
        /// </summary>
        public bool ChangePassword(byte[] currentPassword, byte[] newPassword, out bool isValidPassword)
        {
            isValidPassword = this.Authenticate(currentPassword);

            if (!isValidPassword)
                return false;

            return this.SetPassword(newPassword);
        }

        public bool RemovePassword(byte[] password, out bool isValidPassword)
        {
            isValidPassword = this.Authenticate(password);

            if (!isValidPassword)
                return false;

            // Passes UnprotAll once authentication with the same password has succeeded.
            return this.NTAGI2C.Auth(password, AuthStatus.UnprotAll);
        }
        #endregion

        /// <summary>
        /// An empty or null return means success. For an unsupported technology, data is empty and
        /// the return is the TagError text.
        /// </summary>
        public string Read(int offset, int count, Action<int> progress, out byte[] data)
        {
            switch (this.Tech)
            {
                case IecNFCTech.MifareUltralight:
                    return this.ReadMifareUltralight(offset, count, progress, out data);

                case IecNFCTech.NfcV:
                    return this.ReadNfcV(offset, count, progress, out data);

                default:
                    data = new byte[0];
                    return this.TagError();
            }
        }

        public string ReadAll(Action<int> progress, out byte[] data)
        {
            switch (this.Tech)
            {
                case IecNFCTech.MifareUltralight:
                    return this.ReadAllMifareUltralight(progress, out data);

                case IecNFCTech.NfcV:
                    return this.ReadAllNfcV(progress, out data);

                default:
                    data = new byte[0];
                    return this.TagError();
            }
        }
        public string Write(int offset, byte[] data, Action<int> progress)
        {
            switch (this.Tech)
            {
                case IecNFCTech.MifareUltralight:
                    return this.WriteMifareUltralight(offset, data, progress);

                case IecNFCTech.NfcV:
                    return this.WriteNfcV(offset, data, progress);

                default:
                    return this.TagError();
            }
        }

        /// <summary>
        /// Returns -1 when there is no supported, connected handle. For NfcV it returns a fixed
        /// 1912, the same length that ReadAllNfcV reads.
        /// </summary>
        public int Size()
        {
            switch (this.Tech)
            {
                case IecNFCTech.MifareUltralight:
                    if (!(this.basicTag is NXP.NTAGI2C ntag) || !ntag.IsConnected)
                        return -1;

                    return (int)ntag.Product;

                case IecNFCTech.NfcV:
                    if (!(this.basicTag is Android.Nfc.Tech.NfcV nfcV) || !nfcV.IsConnected)
                        return -1;

                    return 1912;

                default:
                    return -1;
            }
        }

        /// <summary>
        /// With no tag it returns NoNFCTag; otherwise it lists the tag's technologies, one per
        /// line, to explain why none was supported.
        /// </summary>
        private string TagError()
        {
            if (Tag == null)
                return Resources.MobileStrings.NoNFCTag;
            else
                return string.Format(Resources.MobileStrings.NoNFCSupportTechsList, string.Join(Environment.NewLine, Tag.GetTechList()));
        }

        /// <summary>
        /// Runs readAction, turning any exception into its message, and keeps the result only if
        /// its length equals totBytes exactly. Example: totBytes 8, bytesToSkip 2, bytesCount 5
        /// returns bytes 2–6 of the 8 read.
        /// </summary>
        private string ReadNfc(int bytesCount, int totBytes, int bytesToSkip, Func<byte[]> readAction, out byte[] data)
        {
            data = new byte[0];
            string msg = string.Empty;

            try
            {
                data = readAction.Invoke();
            }
            catch (Exception e)
            {
                msg = e.Message;
            }

            // A short or null read gives ByteReadError with the actual and expected lengths,
            // unless an exception message is already set. In both cases data ends up empty.
            if (data != null && data.Length == totBytes)
                data = data.Skip(bytesToSkip).Take(bytesCount).ToArray();
            else
            {
                if (string.IsNullOrEmpty(msg))
                    msg = string.Format(Resources.MobileStrings.ByteReadError, data?.Length ?? 0, totBytes);
                data = new byte[0];
            }

            return msg;
        }
        //
        // NFC V
        //
        private string ReadAllNfcV(Action<int> progress, out byte[] data)
        {
            data = new byte[0];

            NfcV nfcV = this.basicTag as NfcV;

            if (nfcV == null)
                return Resources.MobileStrings.CannotGetNfcVFromTag;

            // Actually check if the NFC-V tag is connected
            if (!nfcV.IsConnected)
                return Resources.MobileStrings.NfcVTagNotConnectedError;

            // Reads the whole fixed 1912-byte NfcV range, starting at offset 0.
            return ReadNfcV(0, 1912, progress, out data);
        }

        private string ReadNfcV(int byteOffset, int bytesCount, Action<int> progress, out byte[] data)
        {
            data = new byte[0];

            NfcV nfcV = this.basicTag as NfcV;

            if (nfcV == null)
                return Resources.MobileStrings.CannotGetNfcVFromTag;

            // Actually check if the NFC-V tag is connected
            if (!nfcV.IsConnected)
                return Resources.MobileStrings.NfcVTagNotConnectedError;

            // The first and last blocks cover the first and last requested bytes. The read spans
            // whole 4-byte blocks.
            int startBlock = byteOffset.GetBlockNumber();
            int endBlock = (byteOffset + bytesCount - 1).GetBlockNumber();
            int bytesToSkip = 0;
            // The offset of the first byte inside its block. For example, byteOffset 6 gives
            // bytesToSkip 2.
            if ((byteOffset % 4) != 0)
                bytesToSkip = byteOffset % 4;

            int bytesToRead = ((endBlock - startBlock) + 1);
            int totBytes = bytesToRead * 4;

            // NfcV's ReadEEPROM takes a block count as its second argument, unlike the
            // MifareUltralight call, which passes the end block.
            return ReadNfc(bytesCount, totBytes, bytesToSkip, () =>
                nfcV.ReadEEPROM(startBlock, ((endBlock - startBlock) + 1), progress), out data);
        }

        private string WriteNfcV(int byteOffset, byte[] data, Action<int> progress)
        {
            NfcV nfcV = this.basicTag as NfcV;

            if (nfcV == null)
                return Resources.MobileStrings.CannotGetNfcVFromTag;

            if (!nfcV.IsConnected)
                return Resources.MobileStrings.NfcVTagNotConnectedError;

            try
            {
                // Zeros are put in front of the data so the buffer starts on a block boundary. For
                // example, byteOffset 6 adds 2 zero bytes.
                if ((byteOffset % 4) != 0)
                {
                  
                    byte[] before = new byte[byteOffset % 4];
                    before.Fill(0);
                    data = before.Concat(data).ToArray();//add empty bytes
                }

                // The tail is padded with zeros to a multiple of 4. For example, 7 bytes gets 1
                // zero byte, making 8.
                if ((data.Length % 4) != 0)
                {
                    byte[] after = new byte[4 - (data.Length % 4)];
                    after.Fill(0);
                    data = data.Concat(after).ToArray();
                }

                int block = byteOffset.GetBlockNumber();
                nfcV.WriteEEPROM(block, data, progress);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            // Success is returned as null here, but ReadNfc returns an empty string on success.
            return null;
        }
        //
        // MIFARE ULTRALIGHT
        //
        private string ReadAllMifareUltralight(Action<int> progress, out byte[] data)
        {
            data = new byte[0];

            if (!(this.basicTag is NXP.NTAGI2C ntag))
                return Resources.MobileStrings.UnableToGetMifareUltralight;

            if (!ntag.IsConnected)
                return Resources.MobileStrings.MifareUltralightNotConnectedError;

            return ReadMifareUltralight(0, (int)ntag.Product, progress, out data);
        }

        private string ReadMifareUltralight(int byteOffset, int bytesCount, Action<int> progress, out byte[] data)
        {
            data = new byte[0];

            if (!(this.basicTag is NXP.NTAGI2C ntag))
                return Resources.MobileStrings.UnableToGetMifareUltralight;

            if (!ntag.IsConnected)
                return Resources.MobileStrings.MifareUltralightNotConnectedError;

            // Rejects a range that runs past the tag size given by Product before any block is
            // read.
            if ((byteOffset + bytesCount) > (int)ntag.Product)
                return string.Format(Resources.MobileStrings.RequestToReadNBytesFromPos, bytesCount, byteOffset, (int)ntag.Product);

            int bytesToSkip = 0;
            if ((byteOffset % 4) != 0)
                bytesToSkip = byteOffset % 4;

            // The block range is inclusive, so totBytes counts both end blocks. For blocks 2 to 3,
            // that is 8 bytes.
            NXP.NTAGI2C.GetBlocksAbsoluteAddress(byteOffset, bytesCount, out int startBlock, out int endBlock);
            int totBytes = ((endBlock - startBlock) + 1) * 4;

            // Here ReadEEPROM receives the end block, not a count.
            return ReadNfc(bytesCount, totBytes, bytesToSkip, () => ntag.ReadEEPROM(startBlock, endBlock, progress), out data);
        }

        private string WriteMifareUltralight(int byteOffset, byte[] data, Action<int> progress)
        {
            if (!(this.basicTag is NXP.NTAGI2C ntag))
                return Resources.MobileStrings.UnableToGetMifareUltralight;

            if (!ntag.IsConnected)
                return Resources.MobileStrings.MifareUltralightNotConnectedError;

            try
            {
                if ((byteOffset % 4) != 0)
                {
                    byte[] before = new byte[byteOffset % 4];
                    before.Fill(0);
                    data = before.Concat(data).ToArray();
                }

                if ((data.Length % 4) != 0)
                {
                    byte[] after = new byte[4 - (data.Length % 4)];
                    after.Fill(0);
                    data = data.Concat(after).ToArray();
                }

                int page = NXP.NTAGI2C.GetPageAddress(byteOffset);

                ntag.WriteEEPROM(page, data, progress);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string on success. If connecting throws, it returns the exception
        /// message, or a fallback that includes the tag ID. OnTagDiscovered ignores the result.
        /// </summary>
        private string Connect()
        {
            if (this.basicTag != null)
            {
                try
                {
                    this.basicTag.Connect();
                }
                catch (Exception e)
                {
                    if (e.Message != null)
                        return e.Message;
                    else
                        return string.Format(Resources.MobileStrings.CannotConnectToTagException, Tag.GetId());
                }

                return string.Empty;
            }
            else
                return this.TagError();
        }
        #region IDisposable Support
        /// <summary>
        /// Closes the tag handle only on explicit disposal, and ignores any error from Close.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.basicTag?.Close();
                }
                catch { }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called after every tag discovery, once the connect attempt is done, whether or not it
        /// succeeded.
        /// </summary>
        protected abstract void ProcessNfcPendigRequests();
        #endregion

        /// <summary>
        /// The old handle is closed first, and close errors are ignored. MifareUltralight is
        /// checked before NfcV, so a tag that lists both uses the NTAGI2C path. An unknown
        /// technology leaves basicTag null, so Connect returns TagError.
        /// </summary>
        public void OnTagDiscovered(Tag tag)
        {
            try
            {
                this.basicTag?.Close();
            }
            catch { }
            this.basicTag = null;

            this.Tag = tag;
            string[] techList = tag.GetTechList();

            if (Array.Exists(techList, (t) => t.Equals("android.nfc.tech.MifareUltralight")))
            {
                this.Tech = IecNFCTech.MifareUltralight;
                this.basicTag = NXP.NTAGI2C.Get(tag);
            }
            else if (Array.Exists(techList, (t) => t.Equals("android.nfc.tech.NfcV")))
            {
                this.Tech = IecNFCTech.NfcV;
                this.basicTag = Android.Nfc.Tech.NfcV.Get(tag);
            }
            else
                this.Tech = IecNFCTech.Unknown;

            // The raw ID bytes are decoded as UTF-8 text, not formatted as hex.
            this.TagId = System.Text.Encoding.UTF8.GetString(tag.GetId());

            this.Connect();

            this.ProcessNfcPendigRequests();
        }
    }
}
