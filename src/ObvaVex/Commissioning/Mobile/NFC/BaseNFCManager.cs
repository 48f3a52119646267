/*
 * Drives an NFC tag laid out as a header of NFCHeader.Size bytes, then a parameter area of
 * dataSize bytes, then a two-byte CRC16 over that area. Callers create a pending NFCMessage
 * through the request methods. ManageRequest runs it against the current INFCSource, switches its
 * Operation to the matching performed value and raises the matching event. Parameter values live
 * in memorySections: ReadNFCData fills them from tag bytes, ComposeNfcDataMemory packs them back,
 * and writeSections picks which of them GetDataToWrite turns into 4-byte aligned chunks. Password,
 * protection and authentication state are cached per TagId and cleared by Reset. A header read and
 * a parameter read must come before a write, because the write checks the tag's CRC against the
 * one kept from the last read.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.DataModels.NFC;
using ObvaVex.Commissioning.Mobile.NFC.DataModels;
using ObvaVex.Commissioning.Mobile.NFC.Events;
using ObvaVex.Commissioning.Mobile.NFC.Messages;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Components;
using ObvaVex.Components.Services;
using ObvaVex.Mobile.NFC;
using ObvaVex.Mobile.NFC.Contracts;
using ObvaVex.Mobile.NFC.Events;
using ObvaVex.Mobile.Services.Contracts;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObvaVex.Commissioning.Mobile.NFC
{
    /// <summary>
    /// This class provides an abstraction of the descendent NFC 
    /// manager classes.
    /// </summary>
    public abstract class BaseNFCManager : DisposableEntity
    {
        #region Constants

        /// <summary>
        /// Length in bytes of the CRC16 stored right after the parameter area, at offset
        /// NFCHeader.Size + dataSize; ComposeNfcDataMemory appends it and the read and write paths
        /// read it back from there.
        /// </summary>
        protected const uint NFC_CRC_SIZE = 2;

        #endregion

        #region Fields

        /// <summary>
        /// Per-tag state keyed by NFCSource.TagId; PerformAuthenticatedAction resets the
        /// authenticated flag to false after every action, so each protected action authenticates
        /// again with the stored password.
        /// </summary>
        protected IDictionary<string, bool> isAuthenticated = new Dictionary<string, bool>(); // is authenticated for a specific card
        /// <summary>
        /// Passwords are kept as UTF-8 bytes, as produced by SetPassword, ChangePassword and
        /// Authenticate(string).
        /// </summary>
        protected IDictionary<string, byte[]> password = new Dictionary<string, byte[]>(); // password for a specific card
        /// <summary>
        /// Filled lazily by IsPasswordProtected, which asks the tag only when no entry exists for
        /// its id; ClearCachedPasswords empties it.
        /// </summary>
        protected IDictionary<string, bool> isPasswordProtected = new Dictionary<string, bool>(); // is password protected for a specific card

        /// <summary>
        /// Parsed header of the current tag; while it is null, ReadRequest reads only the header
        /// instead of the parameter area.
        /// </summary>
        protected NFCHeader NfcHeader;
        /// <summary>
        /// Kept sorted by BitOffset through AddSection; sections whose BitSize is a multiple of 8
        /// are handled as whole bytes, any other section is carried as the single bit at its
        /// BitOffset.
        /// </summary>
        protected IList<NFCMemorySection> memorySections = new List<NFCMemorySection>(); // list of memory sections for the NFC tag (used for effective read)
        /// <summary>
        /// Sections to send on the next write, sorted by BitOffset like memorySections; emptied
        /// after a successful Write.
        /// </summary>
        protected IList<NFCMemorySection> writeSections = new List<NFCMemorySection>(); // list of memory sections for the NFC tag (used for effective write)

        /// <summary>
        /// Length in bytes of the parameter area between header and CRC, set by SetNfcDataModel.
        /// </summary>
        protected int dataSize = 0;

        protected bool isNfcEnabled = false;

        /// <summary>
        /// CRC16 of the parameter area as last read or written; a parameter write is refused when
        /// the CRC stored on the tag differs from it.
        /// </summary>
        protected byte[] expectedCrc;

        /// <summary>
        /// Identity the tag header must match in ValidateHeader; while targetApplicationInfo is
        /// null, any header that parses is accepted.
        /// </summary>
        protected ApplicationInfo targetApplicationInfo;
        protected OemInfo targetOemInfo;
        protected ulong serialNumber;

        /// <summary>
        /// Set when a FirstMonitoringCompleted handler is added and cleared when the event is
        /// raised, so the event fires once per subscription.
        /// </summary>
        private bool firstMonitoring = false;

        /// <summary>
        /// Full tag image read by ReadHeaderAndCacheData, from which ReadCachedParametersData
        /// slices data without touching the tag.
        /// </summary>
        private byte[] cachedData;

        #endregion

        #region Properties

        // NFC Source
        protected INFCSource nfcSource;
        public INFCSource NFCSource
        {
            get { return nfcSource; }
        }

        // Current request
        protected NFCMessage pendingRequest;
        public NFCMessage PendingRequest
        {
            get { return pendingRequest; }
        }

        // decryptor of the NFC data of the loaded product
        public Decryptor Decryptor { get; set; }

        // defines if the NFC manager is enabled
        public virtual bool IsNfcEnabled { get; }

        // defines if the NFC is available on the device
        public virtual bool IsNfcFeatureAvailable { get; }

        // defines if the default action should be performend
        public virtual bool UseDefaultAction { get; set; }

        // services
        private IDialogService dialogService;
        /// <summary>
        /// Resolved from the container on first use and kept afterwards; the other service
        /// properties follow the same pattern.
        /// </summary>
        protected IDialogService DialogService
        {
            get { return dialogService ?? (dialogService = IoC.Instance.Resolve<IDialogService>()); }
        }

        private ILoadingService loadingService;
        public ILoadingService LoadingService
        {
            get { return loadingService ?? (loadingService = IoC.Instance.Resolve<ILoadingService>()); }
        }

        private CommunicationStatusService communicationStatus;
        public CommunicationStatusService CommunicationStatus
        {
            get { return communicationStatus ?? (communicationStatus = IoC.Instance.Resolve<CommunicationStatusService>()); }
        }

        /// <summary>
        /// While false, ManageRequest returns without running the pending request.
        /// </summary>
        public bool CanPerformAction { get; set; } = true;

        public virtual bool IsPaused { get; set; } = true;

        #endregion

        #region Events

        /// <summary>
        /// Event that occurs when the nfc manager requires authentication.
        /// </summary>
        public event EventHandler NfcAuthRequired;

        /// <summary>
        /// Event that occurs when an nfc authentication operation is performed.
        /// </summary>
        public event EventHandler<AuthenticationEventArg> NfcAuthCompleted;

        /// <summary>
        /// Event that occurs when the nfc manager completes reading header data.
        /// </summary>
        public event EventHandler<NFCHeaderEventArg> NfcReadHeaderCompleted;

        /// <summary>
        /// Event that occurs when the nfc manager completes reading data.
        /// </summary>
        public event EventHandler<byte[]> NfcReadDataCompleted;

        /// <summary>
        /// Event that occurs when the nfc manager completes writting data.
        /// </summary>
        public event EventHandler NfcWriteCompleted;

        /// <summary>
        /// Event that occurs when the nfc manager completes writting header data.
        /// </summary>
        public event EventHandler NfcWriteHeaderCompleted;

        /// <summary>
        /// Event that occurs when a pasword is set on the NFC tag.
        /// </summary>
        public event EventHandler NfcPasswordSet;

        /// <summary>
        /// Event that occurs when a pasword is changed on the NFC tag.
        /// </summary>
        public event EventHandler NfcPasswordChanged;

        /// <summary>
        /// Event that occurs when a pasword is removed from the NFC tag.
        /// </summary>
        public event EventHandler NfcPasswordRemoved;

        /// <summary>
        /// Event that occurs when the detected NFC header doesn't match with the current designer project.
        /// </summary>
        public event EventHandler<NFCHeaderEventArg> ProjectChanged;

        /// <summary>
        /// Event called when the first montioring has been completed
        /// </summary>
        public event EventHandler FirstMonitoringCompleted
        {
            // Adding a handler arms firstMonitoring, so the next successful parameter read raises
            // the event.
            add
            {
                firstMonitoring = true;
                firstMonitoringCompleted += value;
            }

            remove
            {
                firstMonitoringCompleted -= value;
            }
        }

        private event EventHandler firstMonitoringCompleted;

        #endregion

        #region Constructors

        protected BaseNFCManager()
        {

        }

        #endregion

        #region Notify Methods

        private void NotifyNfcAuthRequired()
        {
            this.NfcAuthRequired?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyNfcWriteCompleted()
        {
            CommunicationStatus.UpdateStatus(ApplicaStrings.NfcStatusMemWrite);
            this.NfcWriteCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyNfcWriteHeaderCompleted()
        {
            this.NfcWriteHeaderCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyNfcReadHeaderCompleted(NFCHeader nfcHeader)
        {
            this.NfcReadHeaderCompleted?.Invoke(this, new NFCHeaderEventArg(nfcHeader));
        }

        private void NotifyNfcReadDataCompleted(byte[] readedData)
        {
            CommunicationStatus.UpdateStatus(ApplicaStrings.NfcStatusMemRead);
            this.NfcReadDataCompleted?.Invoke(this, readedData);
        }

        private void NotifyNfcAuthCompleted(bool isAuthenticated, bool isPasswordProtected)
        {
            this.NfcAuthCompleted?.Invoke(this, new AuthenticationEventArg(isAuthenticated, isPasswordProtected));
        }

        private void NotifyNfcPasswordSet()
        {
            this.NfcPasswordSet?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyNfcPasswordChanged()
        {
            this.NfcPasswordChanged?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyNfcPasswordRemoved()
        {
            this.NfcPasswordRemoved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Authentication state comes from the cache for the current tag, so it reflects the last
        /// Authenticate result.
        /// </summary>
        private void NotifyNfcAuthCompleted(bool isPasswordProtected)
        {
            NotifyNfcAuthCompleted(this.IsAuthenticated(), isPasswordProtected);
        }

        private void NotifyProjectChanged(NFCHeader nfcHeader)
        {
            this.ProjectChanged?.Invoke(this, new NFCHeaderEventArg(nfcHeader));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Guards a parameter write: it re-reads and validates the header, then reads the two CRC
        /// bytes stored after the parameter area. It writes only if they equal expectedCrc, which
        /// means the tag still holds what was last read or written. On a mismatch it shows an error
        /// and starts a fresh ReadRequest to reload the tag. After a successful write, expectedCrc
        /// is recomputed from memorySections.
        /// </summary>
        private bool WriteMemoryDataWithCrcValidation(LoadingOperation loadingOperation)
        {
            byte[] header;
            pendingRequest.Error = NFCSource.Read(0, NFCHeader.Size, null, out header);
            // A header that fails to parse or belongs to another project clears all section state;
            // the error dialog is shown only for read errors, since the header checks report their
            // own failures.
            if (!string.IsNullOrWhiteSpace(pendingRequest.Error) || !ValidateHeader(header))
            {
                if (!string.IsNullOrWhiteSpace(pendingRequest.Error))
                    ShowError(pendingRequest.Error);
                Clear();
                return false;
            }

            byte[] rawCrc;
            pendingRequest.Error = NFCSource.Read(NFCHeader.Size + this.dataSize, (int)NFC_CRC_SIZE, null, out rawCrc);
            if (!string.IsNullOrEmpty(pendingRequest.Error))
            {
                ShowError(pendingRequest.Error);
                return false;
            }

            if (!rawCrc.SequenceEqual(expectedCrc))
            {
                ShowError(ApplicaStrings.DataHasChanged + ApplicaStrings.ANewReadIsRquired);
                ReadRequest();
                return false;
            }

            if (!WriteMemoryData(loadingOperation))
                return false;

            UpdateExpectedCrc();

            return true;
        }

        /// <summary>
        /// Sends each chunk of the pending NFCWriteMessage at its own offset and stops at the first
        /// chunk whose write returns an error, leaving that error in pendingRequest.Error; chunks
        /// already sent stay written.
        /// </summary>
        private bool WriteMemoryData(LoadingOperation loadingOperation)
        {
            NFCWriteMessage writePendingRequest = (NFCWriteMessage)pendingRequest;
            if (loadingOperation != null)
                loadingOperation.Title = ApplicaStrings.Writing;

            foreach (NFCData data in writePendingRequest.NFCDatas)
            {
                // Progress is reported against the length of the current chunk, not the total.
                pendingRequest.Error = NFCSource.Write((int)data.Offset, data.Data, (progress) => loadingOperation?.UpdateProgress(progress, data.Data.Length));

                if (!string.IsNullOrEmpty(pendingRequest.Error))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Recomputes the CRC from the current section values, so a later write can tell whether
        /// the tag has changed since.
        /// </summary>
        private void UpdateExpectedCrc()
        {
            byte[] NFCData = ComposeNfcDataMemory();
            if (null == NFCData) return;
            Crc16 crc = new Crc16();
            expectedCrc = crc.ComputeChecksumBytes(NFCData.Take(dataSize).ToArray());
        }

        /// <summary>
        /// Builds the parameter image plus CRC. Byte sections are copied to BitOffset/8. Bit
        /// sections are then overlaid through a BitArray, whose index i maps to byte i/8, bit i%8,
        /// least significant first. For example, a bit section at BitOffset 13 sets bit 5 of byte 1
        /// from bit 5 of its Memory[0], the same way ReadNFCData stores it. The CRC16 of the first
        /// dataSize bytes fills the last two bytes.
        /// </summary>
        private byte[] ComposeNfcDataMemory()
        {
            byte[] newData = new byte[dataSize + NFC_CRC_SIZE];

            var byteMemorySections = memorySections.Where(section => section.BitSize % 8 == 0).ToList();
            var bitMemorySections = memorySections.Where(section => section.BitSize % 8 != 0).ToList();

            foreach (NFCMemorySection memorySection in byteMemorySections)
                Array.Copy(memorySection.Memory, 0, newData, memorySection.BitOffset / 8, memorySection.BitSize / 8);

            // The round trip through BitArray keeps every bit the byte sections already copied;
            // only the targeted bits are overwritten.
            BitArray newDataBits = new BitArray(newData);

            foreach (NFCMemorySection memorySection in bitMemorySections)
                newDataBits[(int)memorySection.BitOffset] = (memorySection.Memory[0] & (1 << (int)memorySection.BitOffset % 8)) != 0;

            newDataBits.CopyTo(newData, 0);

            Crc16 crc = new Crc16();
            Array.Copy(crc.ComputeChecksumBytes(newData.Take(dataSize).ToArray()), 0, newData, dataSize, NFC_CRC_SIZE);

            return newData;
        }

        /// <summary>
        /// Turns writeSections into chunks aligned to 4 bytes: each section's start is rounded down
        /// and its length rounded up to a multiple of 4. A 2-byte section at byte 5 becomes start 4
        /// with length 3, then length 4, covering bytes 4 to 7. A chunk starting inside or exactly
        /// at the end of an earlier chunk extends that chunk instead: chunk 0 to 3 followed by 4 to
        /// 7 becomes one chunk of (4-0)+4 = 8 bytes. Offsets are finally shifted by fixedOffset.
        /// </summary>
        private IList<NFCData> GetDataToWrite(byte[] fullData, uint fixedOffset)
        {
            var output = new List<NFCData>();
            // All chunks are sliced from this copy, whose size comes from BytesUtils.AlignSize
            // with 4, the same unit used for rounding below.
            byte[] data = new byte[BytesUtils.AlignSize(fullData.Length, 4)];
            Array.Copy(fullData, data, fullData.Length);
            var crcOffset = (uint)(fullData.Length - 2);
            // The last two bytes of fullData, the CRC appended by ComposeNfcDataMemory, go through
            // a temporary section added to writeSections for this pass and removed afterwards, so
            // every write also sends the CRC.
            var memorySectionCrc = new NFCMemorySection("Crc16", crcOffset, 0, 16) { Memory = data.Slice((int)crcOffset, 2) };

            AddWriteSection(memorySectionCrc);

            foreach (NFCMemorySection section in writeSections)
            {
                uint startOffset = section.BitOffset / 8;
                // A bit section occupies one byte.
                uint sectionSizeBytes = (section.BitSize % 8 == 0) ? (section.BitSize / 8) : 1;

                if (startOffset % 4 != 0)
                {
                    sectionSizeBytes += startOffset % 4;
                    startOffset -= startOffset % 4;
                }
                if (sectionSizeBytes % 4 != 0)
                {
                    sectionSizeBytes += 4 - (sectionSizeBytes % 4);
                }
                // Because writeSections is sorted by BitOffset, only earlier chunks need checking
                // for overlap or adjacency.
                NFCData existingData = output.FirstOrDefault(item => item.Offset <= startOffset && item.Offset + item.Data.Length >= startOffset);
                if (existingData != null)
                {
                    uint newSectionBytes = (startOffset - existingData.Offset) + sectionSizeBytes;
                    existingData.Data = data.Slice((int)(existingData.Offset), (int)(newSectionBytes));
                }
                else
                {
                    output.Add(new NFCData() { Offset = startOffset, Data = data.Slice((int)startOffset, (int)(sectionSizeBytes)) });
                }
            }
            RemoveWriteSection(memorySectionCrc);

            // Offsets so far are relative to the parameter area; WriteRequest passes
            // NFCHeader.Size here so they address tag memory.
            foreach (NFCData NFCData in output)
            {
                NFCData.Offset += fixedOffset;
            }
            return output;
        }

        /// <summary>
        /// Index of the last byte a section covers, from its byte start plus its Memory length.
        /// </summary>
        private long GetVariableEndIndex(NFCMemorySection section)
        {
            return ((section.BitOffset / 8) + (section.Memory.Length - 1));
        }

        /// <summary>
        /// Parses the header, from data or from the pending read message when data is null, and
        /// checks it against the target set by SetNfcDataModel. The checks cover project guid,
        /// version (case-insensitive), machine code, OEM id compared as strings, and serial number.
        /// Any difference raises ProjectChanged and fails.
        /// </summary>
        private bool ValidateHeader(byte[] data = null)
        {
            NFCHeader nfcheader;
            if (TryReadNFCHeader(out nfcheader, data))
            {
                if (targetApplicationInfo != null)
                {
                    if (!targetApplicationInfo.Guid.Equals(nfcheader.StoneNfcHeader.ProjectGuid) || !targetApplicationInfo.Version.Equals(nfcheader.StoneNfcHeader.ProjectVersion, StringComparison.OrdinalIgnoreCase)
                        || !targetOemInfo.MachineCode.Equals(nfcheader.OEMInfoHeader.MachineCode, StringComparison.OrdinalIgnoreCase)
                        || !(targetOemInfo.OemId.ToString()).Equals(nfcheader.OEMInfoHeader.OEMId.ToString(), StringComparison.OrdinalIgnoreCase)
                        || !serialNumber.Equals(nfcheader.DeviceInfoNfcHeader.SerialNumber))
                    {
                        NotifyProjectChanged(nfcheader);
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no buffer and no pending read message, or with an empty buffer in the message, this
        /// fails; parse errors are shown to the user and leave nfcHeader null.
        /// </summary>
        private bool TryReadNFCHeader(out NFCHeader nfcHeader, byte[] data = null)
        {
            nfcHeader = null;
            string errorMessage;

            if (data == null)
            {
                NFCReadMessage readPendingRequest = pendingRequest as NFCReadMessage;
                if (readPendingRequest == null) return false;

                if (0 == readPendingRequest.NFCData.Data.Length)
                {
                    ShowError(ApplicaStrings.NoDataReceived);
                    return false;
                }
                data = readPendingRequest.NFCData.Data;
            }

            nfcHeader = new NFCHeader();
            if (!nfcHeader.TryLoad(data, out errorMessage))
            {
                nfcHeader = null;
                ShowError(errorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the parsed header directly in NfcHeader, which is null after a failure.
        /// </summary>
        private bool ReadNFCHeader()
        {
            return TryReadNFCHeader(out NfcHeader);
        }

        /// <summary>
        /// Parses the pending read message laid out as header, then dataSize parameter bytes, then
        /// two CRC bytes. With NFCHeader.Size H and dataSize 10, the parameters are bytes H to H+9
        /// and the CRC is bytes H+10 and H+11. The CRC must match before any section is touched.
        /// Each byte section gets bytes BitOffset/8 onward for BitSize/8 bytes. Each bit section
        /// gets one byte holding only its bit at position BitOffset%8, for example 0x20 for a set
        /// bit at BitOffset 13.
        /// </summary>
        private bool ReadNFCData()
        {
            NFCReadMessage readPendingRequest = pendingRequest as NFCReadMessage;
            if (readPendingRequest == null) return false;

            // A foreign or unparsable header drops the header, all sections and the cached image
            // before failing.
            if (!ValidateHeader())
            {
                Clear();
                return false;
            }
            if (0 == readPendingRequest.NFCData.Data.Length)
            {
                ShowError(ApplicaStrings.NoDataReceived);
                return false;
            }
            byte[] data = readPendingRequest.NFCData.Data.Skip(NFCHeader.Size).Take(dataSize).ToArray();
            byte[] quantityCrc = readPendingRequest.NFCData.Data.Skip(NFCHeader.Size + dataSize).Take(2).ToArray();

            Crc16 crc = new Crc16();
            byte[] calculatedCrc = crc.ComputeChecksumBytes(data);

            if (!quantityCrc.SequenceEqual(calculatedCrc))
            {
                ShowError(ApplicaStrings.WrongDataCRC);
                return false;
            }

            var byteMemorySections = memorySections.Where(section => section.BitSize % 8 == 0).ToList();
            var bitMemorySections = memorySections.Where(section => section.BitSize % 8 != 0).ToList();

            // A BitArray index beyond the received data, such as a bit section whose BitOffset
            // exceeds the read length, throws inside this block and is reported as a parsing
            // error.
            try
            {
                foreach (NFCMemorySection section in byteMemorySections)
                    section.Memory = data.Skip((int)section.BitOffset / 8).Take((int)section.BitSize / 8).ToArray();

                BitArray sourceBits = new BitArray(data);

                foreach (NFCMemorySection section in bitMemorySections)
                    section.Memory = new byte[] { 
                        (byte)(sourceBits[(int)section.BitOffset] ? (1 << ((int)section.BitOffset % 8)) : 0)
                    };
            }
            catch (Exception)
            {
                ShowError(ApplicaStrings.ErrorParametersDataParsing);
                return false;
            }

            // The fresh CRC becomes the baseline for the next write, and a first-monitoring
            // notification armed by a subscription is released.
            UpdateExpectedCrc();
            OnFirstMonitoringCompleted();
            return true;
        }

        /// <summary>
        /// When the tag is protected and not yet authenticated, tries the stored password for this
        /// tag first and raises NfcAuthRequired only if that attempt does not succeed.
        /// </summary>
        private void ManageAuthentication()
        {
            if (!IsAuthenticated() && IsPasswordProtected())
            {
                bool sendAuthRequired = true;
                if (password != null)
                {
                    if (Authenticate()) sendAuthRequired = false;
                }
                if (sendAuthRequired)
                {
                    NotifyNfcAuthRequired();
                }
            }
        }

        /// <summary>
        /// Authenticates with the password stored for the current TagId. A missing password
        /// surfaces as KeyNotFoundException, which resets all cached state and returns false, so
        /// NfcAuthRequired is raised. AccessViolationException also resets but returns true, so no
        /// authentication prompt follows; the authenticated flag stays unset and protection is
        /// queried again on the next check. Other exceptions reach ManageRequest, which shows them.
        /// </summary>
        private bool Authenticate()
        {
            bool isAuthenticated = false;
            try
            {
                isAuthenticated = NFCSource.Authenticate(password[NFCSource.TagId]);
            }
            catch (Exception ex)
            {
                if (ex is AccessViolationException)
                {
                    Reset();
                    return true;
                }

                if (ex is KeyNotFoundException)
                {
                    Reset();
                    return false;
                }

                throw;
            }
            // The result is cached and reported; NfcAuthCompleted here always reports the tag as
            // protected.
            this.isAuthenticated[NFCSource.TagId] = isAuthenticated;
            NotifyNfcAuthCompleted(true);
            return isAuthenticated;
        }

        /// <summary>
        /// Sets the password from the pending message and, on success, caches it for this tag and
        /// marks the tag protected, so later actions authenticate with it.
        /// </summary>
        private bool SetPassword()
        {
            NFCSetPasswordMessage setPasswordPendingRequest = (NFCSetPasswordMessage)pendingRequest;
            byte[] passwordBytes = Encoding.UTF8.GetBytes(setPasswordPendingRequest.Password);
            var result = NFCSource.SetPassword(passwordBytes);
            if (result)
            {
                password[NFCSource.TagId] = passwordBytes;
                isPasswordProtected[NFCSource.TagId] = true;
                NotifyNfcPasswordSet();
                pendingRequest.Operation = NFCOperation.SetPasswordPerformed;
            }
            return result;
        }

        /// <summary>
        /// A wrong current password is reported and returns false even if the tag call returned
        /// true, leaving the cached password unchanged.
        /// </summary>
        private bool ChangePassword()
        {
            NFCChangePasswordMessage changePasswordPendingRequest = (NFCChangePasswordMessage)pendingRequest;
            byte[] currentPasswordBytes = Encoding.UTF8.GetBytes(changePasswordPendingRequest.Password);
            byte[] newPasswordBytes = Encoding.UTF8.GetBytes(changePasswordPendingRequest.NewPassword);
            var result = NFCSource.ChangePassword(currentPasswordBytes, newPasswordBytes, out bool isCurrentPasswordCorrect);
            if (!isCurrentPasswordCorrect)
            {
                ShowError(ApplicaStrings.InvalidPassword);
                return false;
            }
            if (result)
            {
                password[NFCSource.TagId] = newPasswordBytes;
                NotifyNfcPasswordChanged();
                pendingRequest.Operation = NFCOperation.ChangePasswordPerformed;
            }
            return result;
        }

        /// <summary>
        /// On success the stored password is dropped and the tag is cached as unprotected, so
        /// PerformAuthenticatedAction then runs actions without authenticating.
        /// </summary>
        private bool RemovePassword()
        {
            NFCRemovePasswordMessage removePasswordPendingRequest = (NFCRemovePasswordMessage)pendingRequest;
            byte[] passwordBytes = Encoding.UTF8.GetBytes(removePasswordPendingRequest.Password);
            var result = NFCSource.RemovePassword(passwordBytes, out bool isCurrentPasswordCorrect);
            if (!isCurrentPasswordCorrect)
            {
                ShowError(ApplicaStrings.InvalidPassword);
                return false;
            }
            if (result)
            {
                password.Remove(NFCSource.TagId);
                isPasswordProtected[NFCSource.TagId] = false;
                NotifyNfcPasswordRemoved();
                pendingRequest.Operation = NFCOperation.RemovePasswordPerformed;
            }
            return result;
        }

        /// <summary>
        /// Runs the action only when authentication succeeded or the tag is unprotected; otherwise
        /// it does nothing and the request keeps its non-performed operation. The authenticated
        /// flag is cleared afterwards, even when the action throws, so every action needs a fresh
        /// authentication.
        /// </summary>
        private void PerformAuthenticatedAction(Action actionToPerform)
        {
            ManageAuthentication();
            if (IsAuthenticated() || !IsPasswordProtected())
            {
                try
                {
                    actionToPerform();
                }
                finally
                {
                    this.isAuthenticated[this.NFCSource.TagId] = false;
                }
            }
        }

        /// <summary>
        /// Installs the new pending request and runs it immediately.
        /// </summary>
        private void ExecuteRequest(Action requestToExecute, LoadingOperation loadingOperation)
        {
            requestToExecute();
            ManageRequest(loadingOperation);
        }

        /// <summary>
        /// Shows a warning dialog with an OK button; the call is not awaited, so processing
        /// continues at once.
        /// </summary>
        protected void ShowError(string errorMessage)
        {
            DialogService.ShowMessageAsync(new DialogMessageSettings(errorMessage, null, DialogMessageType.Warning, DialogButton.OK), 2000);
        }

        #endregion

        #region Protected Method(s)

        /// <summary>
        /// Raises FirstMonitoringCompleted at most once per arming by a handler subscription.
        /// </summary>
        protected void OnFirstMonitoringCompleted()
        {
            if (firstMonitoring)
            {
                firstMonitoring = false;
                firstMonitoringCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Drops the header, all sections and the cached image; passwords and authentication caches
        /// stay, unlike Reset.
        /// </summary>
        public void Clear()
        {
            NfcHeader = null;
            memorySections.Clear();
            writeSections.Clear();
            cachedData = null;
        }

        /// <summary>
        /// Inserts so that memorySections stays sorted by BitOffset; a section equal to one already
        /// present is ignored, and a section with the same offset as others goes after them.
        /// </summary>
        public void AddSection(NFCMemorySection memorySection)
        {
            if (memorySections.Contains(memorySection)) return;
            int insertIndex = memorySections.IndexOf(section => section.BitOffset > memorySection.BitOffset);
            if (insertIndex == -1)
            {
                insertIndex = memorySections.Count;
            }
            memorySections.Insert(insertIndex, memorySection);
        }
        public void RemoveSection(NFCMemorySection memorySection)
        {
            if (!memorySections.Contains(memorySection)) return;
            memorySections.Remove(memorySection);
        }


        /// <summary>
        /// Same ordered insert as AddSection; GetDataToWrite relies on this order when merging
        /// chunks.
        /// </summary>
        public void AddWriteSection(NFCMemorySection memorySection)
        {
            if (writeSections.Contains(memorySection)) return;

            int insertIndex = writeSections.IndexOf(section => section.BitOffset > memorySection.BitOffset);
            if (insertIndex == -1)
            {
                insertIndex = writeSections.Count;
            }
            writeSections.Insert(insertIndex, memorySection);
        }
        public void ClearWriteSections()
        {
            writeSections.Clear();
        }
        public void RemoveWriteSection(NFCMemorySection memorySection)
        {
            if (!writeSections.Contains(memorySection)) return;
            writeSections.Remove(memorySection);
        }

        public void ClearPendingRequest()
        {
            pendingRequest = null;
        }

        /// <summary>
        /// A request counts as done once its branch in ManageRequest has switched Operation to the
        /// matching performed value; an operation in neither group throws.
        /// </summary>
        public bool PendigRequestAlreadyPerformed()
        {
            switch (pendingRequest.Operation)
            {
                case NFCOperation.AuthPerformed:
                case NFCOperation.ReadHeaderPerformed:
                case NFCOperation.ReadHeaderAndCacheDataPerformed:
                case NFCOperation.ReadParametersDataPerformed:
                case NFCOperation.ReadCachedParametersDataPerformed:
                case NFCOperation.WritePerformed:
                case NFCOperation.WriteHeaderPerformed:
                case NFCOperation.SetPasswordPerformed:
                case NFCOperation.ChangePasswordPerformed:
                case NFCOperation.RemovePasswordPerformed:
                    return true;
                case NFCOperation.Auth:
                case NFCOperation.ReadHeader:
                case NFCOperation.ReadHeaderAndCacheData:
                case NFCOperation.ReadParametersData:
                case NFCOperation.ReadCachedParametersData:
                case NFCOperation.Write:
                case NFCOperation.WriteHeader:
                case NFCOperation.SetPassword:
                case NFCOperation.ChangePassword:
                case NFCOperation.RemovePassword:
                    return false;
                default:
                    throw new NotImplementedException(pendingRequest.Operation.ToString());
            }
        }

        /// <summary>
        /// Executes pendingRequest according to its Operation. Nothing happens without a source or
        /// a request, when CanPerformAction is false, or when the tag is disconnected, except for
        /// ReadCachedParametersData, which works from cachedData. Each successful branch switches
        /// Operation to its performed value, raises its event, and may vibrate and beep; failures
        /// mostly leave Operation unchanged. Any exception is shown as a warning dialog.
        /// </summary>
        public void ManageRequest(LoadingOperation loadingOperation)
        {
            INotificationsUtility notificationsUtility;
            try
            {
                // Notifications are optional; if the service cannot be resolved, beeps and
                // vibration are skipped.
                notificationsUtility = IoC.Instance.Resolve<INotificationsUtility>();
            }
            catch
            {
                notificationsUtility = null;
            }

            if (NFCSource == null || pendingRequest == null || (!NFCSource.IsConnected && pendingRequest.Operation != NFCOperation.ReadCachedParametersData) || !CanPerformAction) return;
            try
            {
                bool vibrate = false;
                switch (pendingRequest.Operation)
                {
                    case NFCOperation.Auth:
                        bool isPasswordProtected = this.IsPasswordProtected();
                        if (!this.IsAuthenticated() && isPasswordProtected)
                        {
                            NotifyNfcAuthRequired();
                        }
                        else
                        {
                            // IsPasswordProtected has just filled this entry; a tag known to be
                            // unprotected clears the header and all per-tag caches.
                            if (this.isPasswordProtected.TryGetValue(NFCSource.TagId, out bool value) && !value)
                            {
                                Reset();
                            }

                            NotifyNfcAuthCompleted(isPasswordProtected);
                            // Handlers of NfcAuthCompleted may replace pendingRequest; a request
                            // that is no longer Auth is processed by re-entering this method.
                            if (pendingRequest.Operation == NFCOperation.Auth)
                                pendingRequest.Operation = NFCOperation.AuthPerformed;
                            else
                                ManageRequest(loadingOperation);
                        }
                        vibrate = true;
                        break;
                    case NFCOperation.ReadHeader:
                        PerformAuthenticatedAction(() =>
                        {
                            NFCReadMessage readPendingRequest = (NFCReadMessage)pendingRequest;
                            if (loadingOperation != null)
                                loadingOperation.Title = ApplicaStrings.Reading;
                            // Reads only the header bytes from offset 0 into the message, then
                            // parses them into NfcHeader.
                            pendingRequest.Error = NFCSource.Read(0, NFCHeader.Size, (progress) => loadingOperation?.UpdateProgress(progress, (double)NFCHeader.Size), out readPendingRequest.NFCData.Data);

                            if (string.IsNullOrEmpty(pendingRequest.Error))
                            {
                                if (ReadNFCHeader())
                                {
                                    NotifyNfcReadHeaderCompleted(NfcHeader);
                                    pendingRequest.Operation = NFCOperation.ReadHeaderPerformed;
                                    vibrate = true;
                                }
                                else
                                {
                                    Clear();
                                }
                            }
                        });
                        break;
                    case NFCOperation.ReadParametersData:
                        PerformAuthenticatedAction(() =>
                        {
                            NFCReadMessage readPendingRequest = (NFCReadMessage)pendingRequest;
                            if (loadingOperation != null)
                                loadingOperation.Title = ApplicaStrings.Reading;
                            // Reads DataLen bytes from Offset; ReadRequest sets these to cover the
                            // header, the parameter area and the CRC, starting at 0.
                            pendingRequest.Error = NFCSource.Read(readPendingRequest.Offset, (int)readPendingRequest.DataLen, progress => loadingOperation?.UpdateProgress(progress, (double)readPendingRequest.DataLen), out readPendingRequest.NFCData.Data);

                            if (string.IsNullOrEmpty(pendingRequest.Error))
                            {
                                if (ReadNFCData())
                                {
                                    NotifyNfcReadDataCompleted(readPendingRequest.NFCData.Data);
                                    pendingRequest.Operation = NFCOperation.ReadParametersDataPerformed;
                                    vibrate = true;
                                    notificationsUtility?.PerformPositiveBeep();
                                }
                                else
                                {
                                    // A failed parse still completes the request and raises
                                    // NfcReadDataCompleted with null, so listeners see that the
                                    // read ended without data.
                                    Clear();
                                    NotifyNfcReadDataCompleted(null);
                                    pendingRequest.Operation = NFCOperation.ReadParametersDataPerformed;
                                }
                            }
                        });
                        break;
                    case NFCOperation.ReadHeaderAndCacheData:
                        PerformAuthenticatedAction(() =>
                        {
                            NFCReadMessage readPendingRequest = (NFCReadMessage)pendingRequest;
                            if (loadingOperation != null)
                                loadingOperation.Title = ApplicaStrings.Reading;
                            // Reads the whole tag once; the image is kept in cachedData only if
                            // its header parses.
                            pendingRequest.Error = NFCSource.ReadAll((progress) => loadingOperation?.UpdateProgress(progress, NFCSource.Size()), out readPendingRequest.NFCData.Data);

                            if (string.IsNullOrEmpty(pendingRequest.Error))
                            {
                                if (ReadNFCHeader())
                                {
                                    cachedData = readPendingRequest.NFCData.Data;
                                    NotifyNfcReadHeaderCompleted(NfcHeader);
                                    pendingRequest.Operation = NFCOperation.ReadHeaderAndCacheDataPerformed;
                                    vibrate = true;
                                    notificationsUtility?.PerformPositiveBeep();
                                }
                                else
                                {
                                    Clear();
                                }
                            }
                        });
                        break;
                    case NFCOperation.ReadCachedParametersData:
                        {
                            NFCReadMessage readPendingRequest = (NFCReadMessage)pendingRequest;
                            // An empty or missing cache is reported as an error without reading
                            // the tag.
                            pendingRequest.Error = cachedData == null || cachedData.Length == 0 ? ApplicaStrings.WrongLengthException : null;

                            if (string.IsNullOrEmpty(pendingRequest.Error))
                            {
                                // Takes the same window a live read would have returned: DataLen
                                // bytes from Offset.
                                readPendingRequest.NFCData.Data = cachedData.Slice(readPendingRequest.Offset, (int)readPendingRequest.DataLen).ToArray();

                                if (ReadNFCData())
                                {
                                    NotifyNfcReadDataCompleted(readPendingRequest.NFCData.Data);
                                    pendingRequest.Operation = NFCOperation.ReadCachedParametersDataPerformed;
                                }
                                else
                                {
                                    Clear();
                                    NotifyNfcReadDataCompleted(null);
                                    pendingRequest.Operation = NFCOperation.ReadCachedParametersDataPerformed;
                                }
                            }
                        }
                        break;
                    case NFCOperation.Write: // write parameters
                        PerformAuthenticatedAction(() =>
                        {
                            // Writes only after the CRC check confirms the tag is unchanged; the
                            // header is validated again inside that check.
                            if (WriteMemoryDataWithCrcValidation(loadingOperation) && string.IsNullOrEmpty(pendingRequest.Error))
                            {
                                // The tag now matches the workspace, so each modified parameter's
                                // current value becomes its saved value and every modification
                                // flag is cleared.
                                foreach (Parameter parameter in IoC.Instance.Resolve<WorkspaceDesignerViewModel>().Workspace.Parameters)
                                {
                                    if (parameter.IsModified)
                                        parameter.SavedValue = parameter.ValueUnion;
                                    parameter.IsModified = false;
                                }

                                // Written sections are used up; later writes send only sections
                                // added after this point.
                                ClearWriteSections();
                                NotifyNfcWriteCompleted();
                                pendingRequest.Operation = NFCOperation.WritePerformed;
                                vibrate = true;
                                notificationsUtility?.PerformPositiveBeep();
                            }
                        });
                        break;
                    case NFCOperation.WriteHeader: // write header
                        PerformAuthenticatedAction(() =>
                        {
                            // The header write sends the pending chunks as they are, with no
                            // header or CRC check.
                            if (WriteMemoryData(loadingOperation) && string.IsNullOrEmpty(pendingRequest.Error))
                            {
                                NotifyNfcWriteHeaderCompleted();
                                pendingRequest.Operation = NFCOperation.WriteHeaderPerformed;
                                vibrate = true;
                                notificationsUtility?.PerformPositiveBeep();
                            }
                        });
                        break;
                    case NFCOperation.SetPassword:
                        if (SetPassword())
                        {
                            vibrate = true;
                            notificationsUtility?.PerformPositiveBeep();
                        }
                        break;
                    case NFCOperation.ChangePassword:
                        if (ChangePassword())
                        {
                            vibrate = true;
                            notificationsUtility?.PerformPositiveBeep();
                        }
                        break;
                    case NFCOperation.RemovePassword:
                        if (RemovePassword())
                        {
                            vibrate = true;
                            notificationsUtility?.PerformPositiveBeep();
                        }
                        break;
                    default:
                        break;
                }
                // Vibration follows any branch that flagged success, including Auth.
                if (vibrate) notificationsUtility?.Vibrate(100);
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Clears all cached tag state first, so protection and authentication are queried again
        /// for the tag now present.
        /// </summary>
        public void AuthenticateRequest()
        {
            ExecuteRequest(() =>
             {
                 Reset();
                 pendingRequest = new NFCAuthMessage();
             }, null);
        }

        /// <summary>
        /// Two-step read driven by NfcHeader. The first call reads only the header. A later call,
        /// once the header is known, reads header, parameter area and CRC from offset 0, with
        /// DataLen = NFCHeader.Size + dataSize + 2. The request runs inside a loading operation
        /// that shows progress.
        /// </summary>
        public void ReadRequest()
        {
            LoadingOperation loadingOperation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Loading, 100, -1);
            LoadingService.ExecuteOperation(loadingOperation, () =>
            {
                ExecuteRequest(() =>
                {
                    if (NfcHeader != null)
                    {
                        pendingRequest = new NFCReadMessage() { Operation = NFCOperation.ReadParametersData, DataLen = (uint)(NFCHeader.Size + dataSize + NFC_CRC_SIZE), Offset = 0 };
                    }
                    else
                    {
                        pendingRequest = new NFCReadMessage() { Operation = NFCOperation.ReadHeader, DataLen = (uint)NFCHeader.Size, Offset = 0 };
                    }
                }, loadingOperation);
            });
        }

        /// <summary>
        /// Same window as the parameter read in ReadRequest, served from cachedData; it runs even
        /// when the tag is not connected.
        /// </summary>
        public void ReadCachedDataRequest()
        {
            ExecuteRequest(() =>
            {
                pendingRequest = new NFCReadMessage() { Operation = NFCOperation.ReadCachedParametersData, DataLen = (uint)(NFCHeader.Size + dataSize + NFC_CRC_SIZE), Offset = 0 };
            }, null);
        }

        /// <summary>
        /// Reads the whole tag once so that later parameter reads can be served from cachedData.
        /// </summary>
        public void ReadHeaderAndCacheDataRequest()
        {
            LoadingOperation loadingOperation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Loading, 100, -1);
            LoadingService.ExecuteOperation(loadingOperation, () =>
            {
                ExecuteRequest(() =>
                {
                    pendingRequest = new NFCReadMessage() { Operation = NFCOperation.ReadHeaderAndCacheData };
                }, loadingOperation);
            });
        }

        /// <summary>
        /// Builds the parameter image with its CRC from memorySections and sends only the chunks
        /// covering writeSections and the CRC, offset past the header.
        /// </summary>
        public void WriteRequest()
        {
            LoadingOperation loadingOperation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Loading, 100, -1);
            LoadingService.ExecuteOperation(loadingOperation, () =>
            {
                ExecuteRequest(() =>
                {
                    byte[] newData = ComposeNfcDataMemory();
                    if (null == newData) return;
                    pendingRequest = new NFCWriteMessage() { Operation = NFCOperation.Write, DataLen = (uint)newData.Length, NFCDatas = GetDataToWrite(newData, (uint)NFCHeader.Size) };
                }, loadingOperation);
            });
        }

        /// <summary>
        /// When not already authenticated, stores the UTF-8 bytes of the given password for the
        /// current tag and authenticates with them; the password stays cached even when
        /// authentication returns false.
        /// </summary>
        public bool Authenticate(string password)
        {
            bool isAuthenticated = this.IsAuthenticated();
            if (!isAuthenticated)
            {
                this.password[NFCSource.TagId] = Encoding.UTF8.GetBytes(password);
                return Authenticate();
            }
            return isAuthenticated;
        }

        /// <summary>
        /// Forgets the header and every per-tag password, protection and authentication entry;
        /// sections and cached data are kept.
        /// </summary>
        public void Reset()
        {
            NfcHeader = null;
            ClearCachedPasswords();
        }

        /// <summary>
        /// The previous source is disposed before the new one replaces it, and OnDispose disposes
        /// whichever source is current.
        /// </summary>
        public void SetNfcSource(INFCSource nfcSource)
        {
            if (nfcSource == null) throw new ArgumentNullException(nameof(nfcSource));

            NFCSource?.Dispose();
            this.nfcSource = nfcSource;
        }

        /// <summary>
        /// dataSize is assigned before the argument checks, so it is kept even when an argument is
        /// rejected.
        /// </summary>
        public void SetNfcDataModel(int size, ApplicationInfo targetApplicationInfo, OemInfo? targetOemInfo, ulong serialNumber)
        {
            this.dataSize = size;
            if (targetApplicationInfo == null) throw new ArgumentNullException(nameof(targetApplicationInfo));
            if (!targetOemInfo.HasValue) throw new ArgumentNullException(nameof(targetOemInfo));

            this.targetApplicationInfo = targetApplicationInfo;
            this.targetOemInfo = targetOemInfo.Value;
            this.serialNumber = serialNumber;
        }

        /// <summary>
        /// Asks the tag only when no cached answer exists for its TagId, then caches the answer;
        /// the auth status output is discarded.
        /// </summary>
        public bool IsPasswordProtected()
        {
            if (!isPasswordProtected.TryGetValue(NFCSource.TagId, out bool value))
            {
                value = NFCSource.IsProtected(out AuthStatus _);
                isPasswordProtected.Add(NFCSource.TagId, value);
            }

            return value;
        }

        /// <summary>
        /// A tag with no entry counts as not authenticated.
        /// </summary>
        public bool IsAuthenticated()
        {
            bool value;
            if (!isAuthenticated.TryGetValue(NFCSource.TagId, out value))
            {
                return false;
            }

            return value;
        }

        public void ClearCachedPasswords()
        {
            isAuthenticated.Clear();
            password.Clear();
            isPasswordProtected.Clear();
        }

        public virtual void Enable()
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Releases the current NFC source along with the manager.
        /// </summary>
        protected override void OnDispose()
        {
            NFCSource?.Dispose();
            base.OnDispose();
        }

        #endregion
    }
}
