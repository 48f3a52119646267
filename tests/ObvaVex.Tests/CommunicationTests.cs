using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using ObvaVex.Communication;
using ObvaVex.Communication.CommMasterTypes;
using Plugin.BluetoothLE;
using Xunit;

namespace ObvaVex.Tests
{
    public class CommunicationTests
    {
        /// <summary>A master that takes the periodic areas in messages of two areas and keeps where each message starts.</summary>
        public class AreasMaster : DispatchProxy
        {
            public readonly List<(ushort Index, int Count)> Sets = new List<(ushort, int)>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == nameof(ICommMaster.GetMaxSendSize)) return 16;
                if (method.Name == nameof(ICommMaster.GetMaxReceiveSize)) return 1000;
                if (method.Name == nameof(ICommMaster.SetMemoryAreasForPeriodic)) Sets.Add(((ushort)args[0], ((List<MemorySectionInfo>)args[1]).Count));
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        private class Periodic : CommMemoryPeriodic
        {
            public Periodic(ICommMaster master, IEnumerable<MemorySectionInfo> sections) : base(master) => monitorSections.AddRange(sections);
            public string SetAreas() => SetMemoryAreasForPeriodic();
        }

        [Fact]
        public void PeriodicAreasSplitOverMessagesKeepTheirIndices()
        {
            var master = DispatchProxy.Create<ICommMaster, AreasMaster>();

            Assert.Null(new Periodic(master, new[] { 0u, 100u, 200u }.Select(address => new MemorySectionInfo(address, 4u))).SetAreas());
            Assert.Equal(new[] { ((ushort)0, 2), ((ushort)2, 1) }, ((AreasMaster)(object)master).Sets);
        }

        [Fact]
        public void OemInfoFrameIsBuiltParsedAndRefusedWhenDamaged()
        {
            var info = new OemInfo(new byte[OemInfo.OemInfoSize])
            {
                HeaderVersion = OemInfo.HeaderVersionSupported,
                OemId = Guid.NewGuid(),
                MachineCode = "MC-01",
                OV_OemID = Guid.NewGuid(),
                OV_MachineCode = "OV-02",
                ProductionDate = new DateTime(2024, 5, 6, 7, 8, 9),
                OemField1 = "one",
                OemField2 = "two",
                OemField3 = "three",
                SpareBytes = new byte[OemInfo.SpareBytesLen]
            };

            var bytes = info.GetBytes();
            var parsed = new OemInfo(bytes);

            Assert.Equal(OemInfo.OemInfoSize, bytes.Length);
            Assert.True(parsed.IsValid);
            Assert.Equal(info, parsed);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), parsed.ProductionDate);

            bytes[20] ^= 0x01;
            Assert.False(new OemInfo(bytes).IsValid);
        }

        [Fact]
        public void BleChannelConnectedAgainDeliversEachAnswerOnce()
        {
            var device = new Plugin.BluetoothLE.StandInDevice("Echo");
            device.AddUart(bytes => bytes);
            var channel = new ObvaVex.Communication.CommChannelBluetoothLE();
            Assert.Equal(ObvaVex.Communication.Err.Ok, channel.Connect(device));
            // The legacy manager connects the channel again
            Assert.Equal(ObvaVex.Communication.Err.Ok, channel.Connect());

            Assert.Equal(ObvaVex.Communication.Err.Ok, channel.Send(new byte[] { 1, 2, 3 }));
            var answer = new byte[4];
            Assert.Equal(ObvaVex.Communication.Err.Ok, channel.Receive(answer, 3));
            Assert.Equal(new byte[] { 1, 2, 3, 0 }, answer);
            Assert.NotEqual(ObvaVex.Communication.Err.Ok, channel.Receive(answer, 3, 1));
        }

        [Fact]
        public void TcpChannelToAnAddressWhereNothingListensGivesTheConnectError()
        {
            var channel = new CommChannelTcp { TcpConfig = new TcpCfg { HostName = "127.0.0.1", HostPort = StandIns.FreePort() } };

            Assert.Equal(Err.Tcp_Connect, channel.Connect());
        }

        [Fact]
        public void BleChannelAsksForThePasswordUntilTheDeviceAcceptsIt()
        {
            var device = new StandInDevice("Locked");
            device.AddUart(bytes => bytes);
            var settings = device.AddService(Guid.Parse("EFAD0001-1BDF-4559-872E-B7947C44EBD8"), "device settings");
            var accepted = settings.AddCharacteristic(Guid.Parse("EFAD000A-1BDF-4559-872E-B7947C44EBD8"), value: new byte[] { 0 });
            settings.AddCharacteristic(Guid.Parse("EFAD0008-1BDF-4559-872E-B7947C44EBD8"), onWrite: bytes =>
            {
                accepted.Value = new[] { (byte)(Encoding.UTF8.GetString(bytes) == "secret12" ? 1 : 0) };
                return null;
            });
            var tried = new List<string>();
            var channel = new CommChannelBluetoothLE
            {
                AuthFunc = (uuid, tryPassword) => uuid == device.Uuid && new[] { "wrongpw1", "secret12" }.Any(password => { tried.Add(password); return tryPassword(password); })
            };

            Assert.Equal(Err.Ok, channel.Connect(device));
            Assert.Equal(new[] { "wrongpw1", "secret12" }, tried);

            // Cancelled at the password: not connected
            device.CancelConnection();
            accepted.Value = new byte[] { 0 };
            Assert.Equal(Err.Bluetooth_Connect, new CommChannelBluetoothLE { AuthFunc = (uuid, tryPassword) => false }.Connect(device));
        }
    }
}
