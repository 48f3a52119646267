using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.DataModels.NFC;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Components.Services;
using ObvaVex.InternalErrors;
using ObvaVex.Mobile.NFC;
using ObvaVex.Mobile.NFC.Contracts;
using ObvaVex.Targeting;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The NFC tag (BaseNFCManager through DefaultNFCManager, NFCWatch) over a tag image in a file
    /// (NFCFileSource): the 200-byte header, then the data area laid out by the NFC layout of the
    /// commissioning info and its CRC16.
    /// </summary>
    [Collection("IoC")]
    public class NfcTests : IDisposable
    {
        /// <summary>Designer holding the workspace whose parameters the manager marks as written.</summary>
        public class Designer : WorkspaceDesignerViewModel
        {
            public void Open(CommissioningInfo info, string appFolder)
            {
                foreach (var paths in new[] { Paths, PersonalPaths })
                {
                    paths.AppFolder = appFolder;
                    paths.SetProductPath(Guid.Empty, info.Info.Guid, info.Info.Version, null);
                }
                Assert.Equal(Errs.Ok, LoadWorkspace(WorkspaceConverter.ToWorkspaceData(info)));
            }
        }

        /// <summary>Dialog service keeping the messages shown.</summary>
        public class Dialog : DefaultDialogService
        {
            public readonly List<string> Messages = new List<string>();

            public Dialog(IDispatcherService dispatcherService, ILoadingService loadingService) : base(dispatcherService, loadingService) { }

            public override void ShowMessageAsync(DialogMessageSettings settings, int timeoutMilliseconds = 2000) => Messages.Add(settings.Message);
        }

        /// <summary>The tag file, optionally protected by a password, keeping the writes made.</summary>
        private class Tag : INFCSource
        {
            private readonly NFCFileSource file;
            private readonly byte[] password;
            private bool authenticated;

            public readonly List<(int Offset, int Length)> Writes = new List<(int, int)>();

            public Tag(string path, string password = null)
            {
                file = new NFCFileSource(path);
                this.password = password == null ? null : Encoding.UTF8.GetBytes(password);
            }

            private bool Open => password == null || authenticated;
            public bool IsConnected => file.IsConnected;
            public string TagId => file.TagId;
            public bool IsPasswordManagementAvailable() => password != null;
            public bool IsProtected(out AuthStatus status)
            {
                status = password == null ? AuthStatus.Unprotected : AuthStatus.Protected_RW;
                return password != null;
            }
            public bool Authenticate(byte[] password) => authenticated = Open || password.SequenceEqual(this.password);
            public bool SetPassword(byte[] password) => false;
            public bool ChangePassword(byte[] currentPassword, byte[] newPassword, out bool isValidPassword) => isValidPassword = false;
            public bool RemovePassword(byte[] password, out bool isValidPassword) => isValidPassword = false;
            public string Read(int offset, int count, Action<int> progress, out byte[] data)
            {
                data = null;
                return Open ? file.Read(offset, count, progress, out data) : "Protected";
            }
            public string ReadAll(Action<int> progress, out byte[] data)
            {
                data = null;
                return Open ? file.ReadAll(progress, out data) : "Protected";
            }
            public string Write(int offset, byte[] data, Action<int> progress)
            {
                Writes.Add((offset, data.Length));
                return Open ? file.Write(offset, data, progress) : "Protected";
            }
            public int Size() => file.Size();
            public void Dispose() => file.Dispose();
        }

        // The application and its NFC layout: two bits in byte 0, an INT, a REAL and a STRING[8] in 26 bytes
        private const string Stc = @"<?xml version=""1.0"" encoding=""utf-8""?>
<CI V=""1.0"">
  <I N=""Sample"" G=""9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51"" C=""1513881601"" V=""1.0.0"" />
  <PS>
    <P N=""UnitOn"" V=""1"" />
    <P N=""AlarmReset"" V=""0"" />
    <P N=""FanSpeed"" T=""6"" m=""0"" M=""100"" V=""50"" />
    <P N=""Setpoint"" T=""13"" m=""10"" M=""30"" V=""21.5"" />
    <P N=""Clock_Zone"" T=""15"" V=""UTC"" />
  </PS>
  <LS>
    <L N=""NFC"" T=""Nfc"" C=""3735928559"" S=""26"">
      <PS>
        <P N=""UnitOn"" />
        <P N=""AlarmReset"" B=""1"" />
        <P N=""FanSpeed"" O=""2"" />
        <P N=""Setpoint"" O=""4"" />
        <P N=""Clock_Zone"" O=""8"" D=""8"" />
      </PS>
    </L>
  </LS>
</CI>";

        private static readonly Guid OemId = new Guid("5a3c1f0e-7d2b-4c8e-9f10-2b6d4e8a1c01");
        private const ulong Serial = 0x0102030405060708;

        private readonly string appFolder = Path.Combine(Path.GetTempPath(), "obvavex-app-" + Guid.NewGuid().ToString("N"));
        private readonly string tagFile = Path.Combine(Path.GetTempPath(), "obvavex-tag-" + Guid.NewGuid().ToString("N"));
        private readonly CommissioningInfo info = CommissioningInfo.Load(Encoding.UTF8.GetBytes(Stc));
        private readonly CommissioningLayoutInfo layout;
        private readonly Designer designer;
        private readonly Dialog dialog;
        private readonly BaseNFCManager manager;

        private readonly CultureInfo uiCulture = CultureInfo.DefaultThreadCurrentUICulture;

        public NfcTests()
        {
            // The app sets the UI culture at start-up; the designer reads it
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            IoC.Reset();
            IoC.Instance.Register<WorkspaceDesignerViewModel, Designer>(true);
            IoC.Instance.Register<IDialogService, Dialog>(true);
            designer = (Designer)IoC.Instance.Resolve<WorkspaceDesignerViewModel>();
            dialog = (Dialog)IoC.Instance.Resolve<IDialogService>();
            manager = IoC.Instance.Resolve<BaseNFCManager>();
            layout = info.GetLayout(CommissioningLayoutType.Nfc).Single();

            // The workspace of the tag, as MobileWorkspace.LoadNFCWorkspace links it
            designer.Open(info, appFolder);
            foreach (var parameter in designer.Workspace.Parameters)
                parameter.Watch = new NFCWatch(manager, WorkspaceConverter.ConvertParameter(parameter.Data), layout.GetParameter(parameter.Name)) { IsMonitored = true };
            manager.SetNfcDataModel(layout.Size, info.Info, new OemInfo { OemId = OemId, MachineCode = "SAMPLE01" }, Serial);

            File.WriteAllBytes(tagFile, TagImage());
        }

        public void Dispose()
        {
            manager.Dispose();
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            File.Delete(tagFile);
            if (Directory.Exists(appFolder))
                Directory.Delete(appFolder, true);
        }

        /// <summary>A header section: its fields, zeros up to its size and the CRC16 of all that.</summary>
        private static byte[] Section(int size, Action<BinaryWriter> fields)
        {
            var stream = new MemoryStream();
            fields(new BinaryWriter(stream));
            var data = new byte[size - 2];
            stream.ToArray().CopyTo(data, 0);
            return data.Concat(BaseNFCHeader.CalculateHeaderCrc(data)).ToArray();
        }

        private static byte[] WithCrc(byte[] data) => data.Concat(new Crc16().ComputeChecksumBytes(data)).ToArray();

        private byte[] TagImage()
        {
            var general = Section(8, w => { w.Write((byte)0x10); w.Write((ushort)1); w.Write((ushort)(layout.Size + 2)); w.Write((byte)0); });
            var deviceInfo = Section(32, w => { w.Write((ushort)1); w.Write(Serial); w.Write(0x01020000u); w.Write(0x01000000u); w.Write((ushort)7); w.Write((ushort)3); });
            var oemInfo = new OEMInfoNFCHeader { OEMId = OemId, MachineCode = "SAMPLE01", OvMachineCode = "", OEMField1 = "", OEMField2 = "", OEMField3 = "" }.ComposeHeader();
            var stone = Section(32, w => { w.Write((ushort)1); w.Write(info.Info.Guid.ToByteArray()); w.Write(new byte[] { 1, 0, 0, 0 }); w.Write(layout.Crc); });

            var data = new byte[layout.Size];
            data[0] = 0x01; // UnitOn set, AlarmReset clear
            BitConverter.GetBytes((short)55).CopyTo(data, 2);
            BitConverter.GetBytes(21.5f).CopyTo(data, 4);
            DataTypeConverter.ConvertValue(new ValueUnion("UTC"), DataKind.STRING, 0xFF).CopyTo(data, 8);

            return general.Concat(deviceInfo).Concat(oemInfo).Concat(stone).Concat(WithCrc(data)).ToArray();
        }

        private Tag Connect(string password = null)
        {
            var tag = new Tag(tagFile, password);
            manager.SetNfcSource(tag);
            return tag;
        }

        private ValueUnion Value(string name) => designer.Workspace.GetParameter(name).ValueUnion.Value;

        [Fact]
        public void ReadsTheHeaderThenTheParameterValues()
        {
            Connect();
            NFCHeader header = null;
            byte[] data = null;
            manager.NfcReadHeaderCompleted += (s, e) => header = e.NfcHeader;
            manager.NfcReadDataCompleted += (s, e) => data = e;

            // First approach: the header names the product
            manager.ReadRequest();
            Assert.NotNull(header);
            Assert.Equal(OemId.ToString(), header.OEMInfoHeader.OEMIdString);
            Assert.Equal("9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51", header.StoneNfcHeader.ProductDefinitionGUIDString);
            Assert.Equal("1.0.0", header.StoneNfcHeader.ProjectVersion);
            Assert.Equal(layout.Crc, header.StoneNfcHeader.VariablesGeometry);
            Assert.Equal(Serial, header.DeviceInfoNfcHeader.SerialNumber);
            Assert.Null(data);

            // Next approach: the data area fills the watches
            manager.ReadRequest();
            Assert.Empty(dialog.Messages);
            Assert.Equal(NFCHeader.Size + layout.Size + 2, data.Length);
            Assert.True(Value("UnitOn").BOOL);
            Assert.False(Value("AlarmReset").BOOL);
            Assert.Equal(55, Value("FanSpeed").INT);
            Assert.Equal(21.5f, Value("Setpoint").REAL);
            Assert.Equal("UTC", Value("Clock_Zone").STRING);
        }

        [Fact]
        public void WritesOnlyTheChangedSectionsAndTheCrc()
        {
            var tag = Connect();
            manager.ReadRequest();
            manager.ReadRequest();
            var before = File.ReadAllBytes(tagFile);
            bool written = false;
            manager.NfcWriteCompleted += (s, e) => written = true;

            var setpoint = designer.Workspace.GetParameter("Setpoint");
            var alarmReset = designer.Workspace.GetParameter("AlarmReset");
            setpoint.Value = "23";
            alarmReset.ValueUnion = new ValueUnion(true);
            setpoint.UpdateWatchValue();
            alarmReset.UpdateWatchValue();
            manager.WriteRequest();

            Assert.True(written);
            Assert.Empty(dialog.Messages);
            // 4-byte blocks: byte 0 (the bit) and the REAL merged, then the block holding the CRC
            Assert.Equal(new[] { (200, 8), (224, 4) }, tag.Writes);
            var after = File.ReadAllBytes(tagFile);
            var data = after.Skip(NFCHeader.Size).Take(layout.Size).ToArray();
            Assert.Equal(0x03, data[0]);
            Assert.Equal(23f, BitConverter.ToSingle(data, 4));
            Assert.Equal(WithCrc(data), after.Skip(NFCHeader.Size).ToArray());
            Assert.Equal(before.Take(NFCHeader.Size), after.Take(NFCHeader.Size));
            Assert.Equal(before.Skip(NFCHeader.Size + 8).Take(16), after.Skip(NFCHeader.Size + 8).Take(16));
            // The value written is the saved one from then on
            Assert.False(setpoint.IsModified);
            Assert.Equal(23f, setpoint.SavedValue?.REAL);
            // A write that starts past the end of the tag is refused and leaves it whole
            Assert.NotNull(new NFCFileSource(tagFile).Write(after.Length + 4, new byte[] { 1 }, null));
            Assert.Equal(after, File.ReadAllBytes(tagFile));
        }

        [Fact]
        public void WriteIsRefusedWhenTheTagChangedSinceTheRead()
        {
            var tag = Connect();
            manager.ReadRequest();
            manager.ReadRequest();

            // Another writer changes FanSpeed on the tag, with a right CRC
            var image = File.ReadAllBytes(tagFile);
            var data = image.Skip(NFCHeader.Size).Take(layout.Size).ToArray();
            BitConverter.GetBytes((short)80).CopyTo(data, 2);
            File.WriteAllBytes(tagFile, image.Take(NFCHeader.Size).Concat(WithCrc(data)).ToArray());

            designer.Workspace.GetParameter("Setpoint").Value = "23";
            designer.Workspace.GetParameter("Setpoint").UpdateWatchValue();
            manager.WriteRequest();

            Assert.Empty(tag.Writes);
            Assert.Equal(ApplicaStrings.DataHasChanged + ApplicaStrings.ANewReadIsRquired, dialog.Messages.Single());
            // The new read that follows brings the other writer's value
            Assert.Equal(80, Value("FanSpeed").INT);
        }

        [Theory]
        [InlineData(5)]   // General
        [InlineData(100)] // OEMInfo
        [InlineData(195)] // Stone, reserved byte
        public void HeaderWithBadCrcIsRefused(int offset)
        {
            var image = File.ReadAllBytes(tagFile);
            image[offset] ^= 0x40;
            File.WriteAllBytes(tagFile, image);
            Connect();
            bool headerRead = false;
            manager.NfcReadHeaderCompleted += (s, e) => headerRead = true;

            manager.ReadRequest();

            Assert.False(headerRead);
            Assert.EndsWith(ApplicaStrings.WrongDataCRC, dialog.Messages.Single());
        }

        [Fact]
        public void DataWithBadCrcLeavesTheValues()
        {
            var image = File.ReadAllBytes(tagFile);
            image[NFCHeader.Size + 4] ^= 0x40;
            File.WriteAllBytes(tagFile, image);
            Connect();
            byte[] data = new byte[0];
            manager.NfcReadDataCompleted += (s, e) => data = e;

            manager.ReadRequest();
            manager.ReadRequest();

            Assert.Null(data);
            Assert.Equal(ApplicaStrings.WrongDataCRC, dialog.Messages.Single());
            Assert.Null(designer.Workspace.GetParameter("Setpoint").ValueUnion);
        }

        [Fact]
        public void ProtectedTagIsReadOnlyWithTheRightPassword()
        {
            Connect("1234");
            int authRequired = 0;
            bool? authenticated = null;
            NFCHeader header = null;
            manager.NfcAuthRequired += (s, e) => authRequired++;
            manager.NfcAuthCompleted += (s, e) => authenticated = e.IsAuthenticated;
            manager.NfcReadHeaderCompleted += (s, e) => header = e.NfcHeader;

            manager.ReadRequest();
            Assert.Equal(1, authRequired);
            Assert.Null(header);

            Assert.False(manager.Authenticate("0000"));
            Assert.False(authenticated);
            manager.ReadRequest();
            Assert.Equal(2, authRequired);
            Assert.Null(header);

            Assert.True(manager.Authenticate("1234"));
            Assert.True(authenticated);
            manager.ReadRequest();
            Assert.NotNull(header);
            Assert.Empty(dialog.Messages);
        }

        /// <summary>The Android part's NFC adapter with no request of its own pending: the test makes them</summary>
        private class NtagAdapter : ObvaVex.Mobile.NFC.BaseNFCAdapter
        {
            protected override void ProcessNfcPendigRequests() { }
        }

        [Fact]
        public void NtagI2CTagIsReadThenOnlyTheChangedBytesAreWritten()
        {
            // An NTAG I2C 2k Plus: the user memory starts at page 4; AUTH0 0xFF leaves it unprotected
            var memory = new byte[2048];
            TagImage().CopyTo(memory, 16);
            memory[0xE3 * 4 + 3] = 0xFF;
            var tag = Android.Nfc.Tag.FromImage(memory);
            var adapter = new NtagAdapter();
            adapter.OnTagDiscovered(tag);
            manager.SetNfcSource(adapter);

            manager.ReadRequest();
            manager.ReadRequest();
            Assert.Empty(dialog.Messages);
            Assert.Equal(55, Value("FanSpeed").INT);
            Assert.Equal("UTC", Value("Clock_Zone").STRING);

            var before = tag.Image.ToArray();
            var setpoint = designer.Workspace.GetParameter("Setpoint");
            setpoint.Value = "23";
            setpoint.UpdateWatchValue();
            manager.WriteRequest();

            Assert.Empty(dialog.Messages);
            int data = 16 + NFCHeader.Size;
            Assert.Equal(23f, BitConverter.ToSingle(tag.Image, data + 4));
            // Only the REAL and the CRC of the data area changed
            Assert.All(Enumerable.Range(0, before.Length).Where(i => before[i] != tag.Image[i]),
                i => Assert.True(i >= data + 4 && i < data + 8 || i >= data + layout.Size && i < data + layout.Size + 2, $"byte {i} changed"));
        }
    }
}
