// Part of the Android host stand-in: Android.Nfc and Android.Nfc.Tech types that the Android part uses. A tag is a byte image
// of its memory that the phone stand-in brings to the reader; the tag technologies answer the NTAG I2C (NFC-A) and
// ISO 15693 (NFC-V) commands on those bytes.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Nfc
{
    [Flags]
    public enum NfcReaderFlags
    {
        NfcA = 0x1,
        NfcB = 0x2,
        NfcF = 0x4,
        NfcV = 0x8,
        NfcBarcode = 0x10,
        SkipNdefCheck = 0x80,
        NoPlatformSounds = 0x100
    }

    /// <summary>
    /// The phone's one NFC adapter, on unless the host turns it off
    /// </summary>
    public class NfcAdapter : Java.Lang.Object
    {
        public const string ActionAdapterStateChanged = "android.nfc.action.ADAPTER_STATE_CHANGED";

        private static readonly NfcAdapter adapter = new NfcAdapter();
        private static IReaderCallback reader;
        private static NfcReaderFlags readerFlags;
        private bool enabled = true;

        public static NfcAdapter GetDefaultAdapter(Context context) => adapter;

        /// <summary>
        /// Whether NFC is on; the host turning it on or off is broadcast as ActionAdapterStateChanged
        /// </summary>
        public bool IsEnabled
        {
            get => enabled;
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                Application.Context.SendBroadcast(new Intent(ActionAdapterStateChanged));
            }
        }

        public void EnableReaderMode(Activity activity, IReaderCallback callback, NfcReaderFlags flags, Bundle extras)
        {
            reader = callback;
            readerFlags = flags;
        }

        public void DisableReaderMode(Activity activity) => reader = null;

        /// <summary>
        /// Brings a tag to the phone: the reader set by EnableReaderMode gets it if NFC is on and the reader polls
        /// for its technology. Android calls the reader off the main thread, so call this off it too.
        /// </summary>
        public static bool BringTag(Tag tag)
        {
            IReaderCallback callback = reader;
            string[] techs = tag.GetTechList();
            bool polled = (readerFlags.HasFlag(NfcReaderFlags.NfcA) && techs.Contains(Tag.TechNfcA))
                || (readerFlags.HasFlag(NfcReaderFlags.NfcV) && techs.Contains(Tag.TechNfcV));
            if (callback == null || !adapter.enabled || !polled)
                return false;
            callback.OnTagDiscovered(tag);
            return true;
        }

        public interface IReaderCallback : IJavaObject
        {
            void OnTagDiscovered(Tag tag);
        }
    }

    /// <summary>
    /// A tag over the image of its memory. NTAG I2C (FromImage): 1 KiB a sector, sector s page p at (256 s + p) * 4,
    /// the 7-byte serial number first; NFC-V (FromNfcVImage): block n at n * 4. Image is the memory as it is now.
    /// </summary>
    public class Tag : Java.Lang.Object
    {
        internal const string TechNfcA = "android.nfc.tech.NfcA";
        internal const string TechNfcV = "android.nfc.tech.NfcV";
        internal const string TechMifareUltralight = "android.nfc.tech.MifareUltralight";

        private const int PageSize = 4;
        private const int PagesPerSector = 256;
        private const byte Ack = 0x0A;
        private const int Auth0Page = 0xE3;
        private const int AccessPage = 0xE4;
        private const int PwdPage = 0xE5;
        private const int PackPage = 0xE6;
        private const int PtI2cPage = 0xE7;

        private readonly string[] techs;
        private readonly byte[] id;
        private readonly byte[] version;
        private int sector;
        private bool sectorSelectPending;
        private bool authenticated;

        private Tag(byte[] memory, string[] techs, byte[] id, byte[] version)
        {
            Image = memory;
            this.techs = techs;
            this.id = id;
            this.version = version;
        }

        public byte[] Image { get; }

        /// <summary>
        /// Whether the tag has left the phone's field: its connections are lost
        /// </summary>
        public bool IsAway { get; private set; }

        /// <summary>
        /// Takes the tag out of the phone's field
        /// </summary>
        public void TakeAway() => IsAway = true;

        /// <summary>
        /// An NTAG I2C tag; version is its GET_VERSION answer (8 bytes), by default NTAG I2C 1k for an image of up
        /// to 1 KiB and NTAG I2C plus 2k for a larger one. On a plus, AUTH0 (page 0xE3 byte 3) is 0xFF from the
        /// factory: an all-zero image is password-protected from page 0 on.
        /// </summary>
        public static Tag FromImage(byte[] memory, byte[] version = null)
        {
            version = version ?? (memory.Length <= 1024
                ? new byte[] { 0x00, 0x04, 0x04, 0x05, 0x01, 0x01, 0x13, 0x03 }
                : new byte[] { 0x00, 0x04, 0x04, 0x05, 0x02, 0x02, 0x15, 0x03 });
            return new Tag(memory, new[] { TechNfcA, TechMifareUltralight }, memory.Take(7).ToArray(), version);
        }

        /// <summary>
        /// An ISO 15693 tag with the UID given (8 bytes, zeros by default)
        /// </summary>
        public static Tag FromNfcVImage(byte[] memory, byte[] id = null) => new Tag(memory, new[] { TechNfcV }, id ?? new byte[8], null);

        public string[] GetTechList() => (string[])techs.Clone();

        public byte[] GetId() => (byte[])id.Clone();

        /// <summary>
        /// The tag is selected anew: sector 0, not authenticated
        /// </summary>
        internal void Activate()
        {
            lock (this)
            {
                sector = 0;
                sectorSelectPending = false;
                authenticated = false;
            }
        }

        /// <summary>
        /// An NTAG I2C command and its answer; a NAK, or no answer, is an IOException as on Android
        /// </summary>
        internal byte[] TransceiveNtag(byte[] command)
        {
            lock (this)
            {
                if (sectorSelectPending)
                {
                    // SECTOR_SELECT packet 2: the tag switches and answers with a passive ACK (silence)
                    sectorSelectPending = false;
                    if (command.Length == 4 && Exists(command[0], 0))
                        sector = command[0];
                    throw new IOException("Transceive failed");
                }
                switch (command.Length > 0 ? command[0] : -1)
                {
                    case 0x60:
                        return (byte[])version.Clone();
                    case 0xC2 when command.Length == 2 && command[1] == 0xFF:
                        sectorSelectPending = true;
                        return new[] { Ack };
                    case 0x30 when command.Length == 2 && CanRead(command[1]):
                        return Enumerable.Range(command[1], 4).SelectMany(p => p <= 0xFF && CanRead(p) ? ReadPage(p) : new byte[PageSize]).ToArray();
                    case 0x3A when command.Length == 3 && command[1] <= command[2] && Enumerable.Range(command[1], command[2] - command[1] + 1).All(CanRead):
                        return Enumerable.Range(command[1], command[2] - command[1] + 1).SelectMany(ReadPage).ToArray();
                    case 0xA2 when command.Length == 6 && CanWrite(command[1]):
                        Array.Copy(command, 2, Image, Offset(sector, command[1]), PageSize);
                        return new[] { Ack };
                    case 0x1B when command.Length == 5 && IsPlus && command.Skip(1).SequenceEqual(Page(0, PwdPage)):
                        authenticated = true;
                        return Page(0, PackPage).Take(2).ToArray();
                    default:
                        throw new IOException("Transceive failed");
                }
            }
        }

        /// <summary>
        /// An ISO 15693 request (read/write single block, read multiple blocks, plain or extended addresses) and its
        /// answer: status 0 and the data, or status 1 and an error code
        /// </summary>
        internal byte[] TransceiveNfcV(byte[] request)
        {
            lock (this)
            {
                int i = 2;
                if (request.Length >= 10 && (request[0] & 0x20) != 0)
                {
                    if (!request.Skip(2).Take(8).SequenceEqual(id))
                        throw new IOException("Transceive failed");
                    i = 10;
                }
                if (request.Length < 2)
                    return new byte[] { 0x01, 0x02 };
                int width = request[1] >= 0x30 ? 2 : 1;
                int Argument()
                {
                    int value = 0;
                    for (int k = 0; k < width && i < request.Length; k++, i++)
                        value |= request[i] << (8 * k);
                    return value;
                }
                int block = Argument();
                int blocks = Image.Length / PageSize;
                switch (request[1])
                {
                    case 0x20:
                    case 0x30:
                    case 0x23:
                    case 0x33:
                        int count = request[1] == 0x20 || request[1] == 0x30 ? 1 : Argument() + 1;
                        if (block + count > blocks)
                            return new byte[] { 0x01, 0x10 };
                        return new byte[] { 0x00 }.Concat(Image.Skip(block * PageSize).Take(count * PageSize)).ToArray();
                    case 0x21:
                    case 0x31:
                        if (block >= blocks || request.Length < i + PageSize)
                            return new byte[] { 0x01, 0x10 };
                        Array.Copy(request, i, Image, block * PageSize, PageSize);
                        return new byte[] { 0x00 };
                    default:
                        return new byte[] { 0x01, 0x01 };
                }
            }
        }

        /// <summary>
        /// NTAG I2C plus: password protection (AUTH0, ACCESS, PT_I2C in sector 0)
        /// </summary>
        private bool IsPlus => version != null && version[4] == 0x02 && version[5] == 0x02 && Exists(0, PtI2cPage);

        private int Offset(int s, int page) => (s * PagesPerSector + page) * PageSize;

        private bool Exists(int s, int page) => Offset(s, page) + PageSize <= Image.Length;

        private byte[] Page(int s, int page) => Image.Skip(Offset(s, page)).Take(PageSize).ToArray();

        /// <summary>
        /// A page of the current sector as read over NFC: the password and PACK read as zeros
        /// </summary>
        private byte[] ReadPage(int page) => IsPlus && sector == 0 && (page == PwdPage || page == PackPage) ? new byte[PageSize] : Page(sector, page);

        /// <summary>
        /// Whether the page needs the password: from AUTH0 (up to 0xEB) on in sector 0 and all of sector 1, the
        /// SRAM (0xF0-0xFF) when PT_I2C's SRAM_PROT is set, never the session registers
        /// </summary>
        private bool Guarded(int page)
        {
            if (!IsPlus || authenticated)
                return false;
            int auth0 = Page(0, Auth0Page)[3];
            if (sector == 0 && page >= 0xF0)
                return (Page(0, PtI2cPage)[0] & 0x04) != 0;
            if (auth0 > 0xEB || (sector == 0 && (page < auth0 || page >= 0xEC)))
                return false;
            return sector <= 1;
        }

        private bool CanRead(int page) => Exists(sector, page) && (!Guarded(page) || (sector == 0 && page < 0xF0 && (Page(0, AccessPage)[0] & 0x80) == 0));

        private bool CanWrite(int page) => Exists(sector, page) && !(sector == 0 && page < 2) && !Guarded(page);
    }
}

namespace Android.Nfc.Tech
{
    public interface ITagTechnology : IJavaObject
    {
        bool IsConnected { get; }

        Tag Tag { get; }

        void Connect();

        void Close();
    }

    /// <summary>
    /// Connection to a tag's one technology
    /// </summary>
    public abstract class BasicTagTechnology : Java.Lang.Object, ITagTechnology
    {
        protected BasicTagTechnology(Tag tag)
        {
            Tag = tag;
        }

        public Tag Tag { get; }

        private bool connected;

        public bool IsConnected => connected && !Tag.IsAway;

        public int Timeout { get; set; }

        public int MaxTransceiveLength => 253;

        public void Connect()
        {
            if (Tag.IsAway)
                throw new IOException("Tag was lost");
            Tag.Activate();
            connected = true;
        }

        public void Close() => connected = false;

        public byte[] Transceive(byte[] data)
        {
            if (!IsConnected)
                throw new IOException(Tag.IsAway ? "Tag was lost" : "Not connected");
            return Answer(data);
        }

        protected abstract byte[] Answer(byte[] data);

        protected override void Dispose(bool disposing) => Close();
    }

    public class MifareUltralight : BasicTagTechnology
    {
        private MifareUltralight(Tag tag) : base(tag)
        {
        }

        public static MifareUltralight Get(Tag tag) => tag.GetTechList().Contains(Tag.TechMifareUltralight) ? new MifareUltralight(tag) : null;

        protected override byte[] Answer(byte[] data) => Tag.TransceiveNtag(data);
    }

    public class NfcV : BasicTagTechnology
    {
        private NfcV(Tag tag) : base(tag)
        {
        }

        public static NfcV Get(Tag tag) => tag.GetTechList().Contains(Tag.TechNfcV) ? new NfcV(tag) : null;

        protected override byte[] Answer(byte[] data) => Tag.TransceiveNfcV(data);
    }
}
