using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ObvaVex.Commissioning.Mobile.Legacy;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Communication;
using ObvaVex.Components.Services;
using ObvaVex.Modbus.Device;
using ObvaVex.Modbus.IO;
using ObvaVex.Targeting;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The Modbus stack against the controller stand-in (stubs/Controller) holding the sample product: Modbus TCP and
    /// RTU masters, the device messages (FC 17, 20, 105), LegacyManager reading the commissioning description and the
    /// languages, and ModbusManager with its watches polling and writing parameters.
    /// </summary>
    [Collection("IoC")]
    public class ModbusTests : IDisposable
    {
        /// <summary>
        /// The RTU port of the stand-in carries RTU frames on a TCP byte stream; Corrupt flips a byte of the next reply
        /// </summary>
        private class TcpStreamResource : IStreamResource
        {
            private readonly TcpClient client;
            public bool Corrupt;

            public TcpStreamResource(int port)
            {
                client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 3000 };
            }

            public int InfiniteTimeout => Timeout.Infinite;
            public int ReadTimeout { get => client.ReceiveTimeout; set => client.ReceiveTimeout = value; }
            public int WriteTimeout { get => client.SendTimeout; set => client.SendTimeout = value; }

            public void DiscardInBuffer()
            {
                var stream = client.GetStream();
                while (stream.DataAvailable)
                    stream.ReadByte();
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                int read = client.GetStream().Read(buffer, offset, count);
                if (Corrupt && read > 0)
                {
                    buffer[offset] ^= 0x40;
                    Corrupt = false;
                }
                return read;
            }

            public void Write(byte[] buffer, int offset, int count) => client.GetStream().Write(buffer, offset, count);

            public void Dispose() => client.Dispose();
        }

        private readonly string appFolder = Path.Combine(Path.GetTempPath(), "obvavex-modbus-" + Guid.NewGuid().ToString("N"));
        private readonly List<IDisposable> resources = new List<IDisposable>();
        private readonly int tcpPort;
        private readonly int rtuPort;

        /// <summary>
        /// A controller of its own for each test, so that writes do not meet
        /// </summary>
        public ModbusTests()
        {
            tcpPort = StandIns.FreePort();
            rtuPort = StandIns.FreePort();
            new Thread(() => Controller.Program.Main(new[] { "--product", StandIns.SampleProduct, "--tcp", tcpPort.ToString(), "--rtu", rtuPort.ToString() }))
            { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", tcpPort).Dispose();
                    new TcpClient("127.0.0.1", rtuPort).Dispose();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }

            IoC.Reset();
            StandIns.TempPlatformService.Folder = appFolder;
            IoC.Instance.Register<IPlatformService, StandIns.TempPlatformService>(true);
        }

        public void Dispose()
        {
            resources.ForEach(item => item.Dispose());
            IoC.Reset();
            if (Directory.Exists(appFolder))
                Directory.Delete(appFolder, true);
        }

        private ModbusMaster TcpMaster()
        {
            var channel = new CommChannelTcp { TcpConfig = new TcpCfg { HostName = "127.0.0.1", HostPort = tcpPort } };
            Assert.Equal(Err.NoError, channel.Connect());
            var master = ModbusIpMaster.CreateIp(new ModbusChannelAdapter(channel));
            resources.Add(master);
            return master;
        }

        private LegacyManager ConnectLegacy()
        {
            var legacy = new LegacyManager();
            Assert.Equal(Err.NoError, legacy.Connect(new CommChannelTcp { TcpConfig = new TcpCfg { HostName = "127.0.0.1", HostPort = tcpPort } }));
            resources.Add(legacy.ModbusMaster);
            return legacy;
        }

        private static ModbusWatch Watch(LegacyManager legacy, CommissioningInfo info, string name, ModbusParameterPriority priority = ModbusParameterPriority.Normal)
        {
            var layout = info.GetLayout(CommissioningLayoutType.Modbus).First();
            return new ModbusWatch(legacy.ModbusManager, info.GetParameter(name), layout.GetParameter(name), priority);
        }

        [Fact]
        public void LegacyManagerReadsCommissioningInfoAndLanguagesFromTheDevice()
        {
            var legacy = ConnectLegacy();

            var slaveId = legacy.GetReportSlaveID(LegacyManager.DEFAULT_MODBUS_SLAVE_ADDRESS);
            Assert.NotNull(slaveId);
            Assert.False(legacy.IsInBootMode);
            legacy.Load(ModbusCommandsInfo.Default, LegacyManager.DEFAULT_MODBUS_SLAVE_ADDRESS, false);

            Assert.Null(legacy.GetCommissioningInfo(out CommissioningInfo info, LegacyManager.DEFAULT_MODBUS_SLAVE_ADDRESS));
            Assert.Equal(new Guid("9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51"), info.Info.Guid);
            Assert.Equal(DataKind.REAL, info.GetParameter("Setpoint").DataKind);

            Assert.Null(legacy.GetLanguageData(out LanguageData[] languages, LegacyManager.DEFAULT_MODBUS_SLAVE_ADDRESS));
            Assert.Equal("Sample.stlang", Assert.Single(languages).Name);

            // Both files are kept in the file cache and read from it the next time
            Assert.Equal(2, Directory.GetFiles(Path.Combine(appFolder, "FileCache"), "*", SearchOption.AllDirectories).Length);
            Assert.Null(legacy.GetCommissioningInfo(out info, LegacyManager.DEFAULT_MODBUS_SLAVE_ADDRESS));
            Assert.NotNull(info.GetParameter("Setpoint"));
        }

        [Fact]
        public void TcpMasterReadsAndWritesRegistersAndCoils()
        {
            var master = TcpMaster();

            Assert.Equal(new ushort[] { 215, 50 }, master.ReadHoldingRegisters(1, 0, 2));
            Assert.Equal(new ushort[] { 325, 0, 1234 }, master.ReadInputRegisters(1, 0, 3));
            Assert.Equal(new[] { true, false, false, false }, master.ReadCoils(1, 0, 4));
            Assert.Equal(new[] { true }, master.ReadInputs(1, 0, 1));

            master.WriteSingleRegister(1, 1, 75);
            master.WriteMultipleRegisters(1, 40, new ushort[] { 0x4345, 0x5400 });
            master.WriteSingleCoil(1, 0, false);
            master.WriteMultipleCoils(1, 1, new[] { true, false, true });
            Assert.Equal(new ushort[] { 75 }, master.ReadHoldingRegisters(1, 1, 1));
            Assert.Equal(new ushort[] { 0x4345, 0x5400, 0 }, master.ReadHoldingRegisters(1, 40, 3));
            // The alarm and log resets fall back once done: the active alarm is cleared
            Assert.Equal(new[] { false, false, false, false }, master.ReadCoils(1, 0, 4));
            Assert.Equal(new[] { false }, master.ReadInputs(1, 0, 1));

            // An address beyond the table is refused by the slave
            var error = Assert.Throws<SlaveException>(() => master.ReadHoldingRegisters(1, 200, 1));
            Assert.Equal(0x83, error.Response.FunctionCode);
            Assert.Equal(2, error.SlaveExceptionCode);
            Assert.Equal(new ushort[] { 75 }, master.ReadHoldingRegisters(1, 1, 1));
        }

        [Fact]
        public void RtuMasterReadsWritesAndRefusesAFrameWithABadCrc()
        {
            var stream = new TcpStreamResource(rtuPort);
            var master = ModbusSerialMaster.CreateRtu(stream);
            resources.Add(master);

            Assert.Equal(new ushort[] { 215, 50 }, master.ReadHoldingRegisters(1, 0, 2));
            Assert.Equal(new ushort[] { 0, 1234 }, master.ReadInputRegisters(1, 1, 2));
            master.WriteMultipleRegisters(1, 0, new ushort[] { 230, 60 });
            master.WriteSingleCoil(1, 0, false);
            Assert.Equal(new ushort[] { 230, 60 }, master.ReadHoldingRegisters(1, 0, 2));
            Assert.Equal(new[] { false }, master.ReadCoils(1, 0, 1));
            Assert.Equal(new[] { true }, master.ReadInputs(1, 0, 1));

            var slaveId = ModbusManager.ReportSlaveID(master, 0xF1);
            Assert.Equal(0xF1, slaveId.SlaveAddress);
            Assert.Equal(Controller.ModbusSlave.HwCode, slaveId.Data.HWCode);

            stream.Corrupt = true;
            Assert.Throws<IOException>(() => master.ReadHoldingRegisters(1, 0, 1));
            stream.Corrupt = true;
            Assert.Null(ModbusManager.ReportSlaveID(master, 1));
            Assert.Equal(new ushort[] { 230 }, master.ReadHoldingRegisters(1, 0, 1));
        }

        [Fact]
        public void DeviceMessagesAreParsed()
        {
            var master = TcpMaster();

            var slaveId = ModbusManager.ReportSlaveID(master, 0);
            Assert.True(slaveId.ByteCount >= ModbusReportSlaveData.MIN_LENGTH);
            Assert.Equal(slaveId.ByteCount, slaveId.Data.NetworkBytes.Length);
            Assert.Equal(Controller.ModbusSlave.HwCode, slaveId.Data.HWCode);
            Assert.Equal(1u, slaveId.SlaveIdentifier);
            Assert.Equal("00A1B2C3D4E5F607", slaveId.SerialNumber);
            var applica = slaveId.Data.OptionalSections.OfType<ApplicaOptionalSection>().Single();
            Assert.Equal(new Guid("9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51"), applica.ProjectID);
            Assert.Equal("SAMPLE01", applica.MachineCode);
            Assert.Equal(new byte[] { 0, 17, slaveId.ByteCount }, slaveId.MessageFrame.Take(3).ToArray());

            var time = ModbusManager.DeviceDateTime(master, 1);
            string text = Encoding.ASCII.GetString(time.MessageFrame, 3, time.ByteCount);
            Assert.InRange((DateTime.Parse(text).ToUniversalTime() - DateTime.UtcNow).TotalSeconds, -10, 10);

            // File 11: the compression header of the .stc, then the .stc
            var first = ModbusManager.ReadFileRecord(master, 1, LegacyManager.STC_FILE_NUMBER, 0, 20);
            var header = CompressionHeader.Parse(first.FirstSubResponseData);
            Assert.Equal((uint)CompressionHeader.FileTypes.IECC_FILE, (uint)header.FileType);
            double done = 0;
            byte[] block = ModbusManager.ReadFile(master, 1, LegacyManager.STC_FILE_NUMBER, 0, (int)header.CompressedSize + 40, (progress, total) => done = progress / total);
            Assert.Equal(1, done);
            Assert.Equal(first.FirstSubResponseData, block.Take(40).ToArray());
            var info = CommissioningInfo.Load(CompressionHeader.Decompress(block));
            Assert.Equal("UTC", info.GetParameter("Clock_Zone").DefaultValue);

            // A read from an odd byte gives the same bytes
            Assert.Equal(block.Skip(41).Take(300).ToArray(), ModbusManager.ReadFile(master, 1, LegacyManager.STC_FILE_NUMBER, 41, 300, null));

            // A file the device lacks
            Assert.Null(ModbusManager.ReadFileRecord(master, 1, 12, 0, 20));
            Assert.Throws<IOException>(() => ModbusManager.ReadFile(master, 1, 12, 0, 40, null));
        }

        [Fact]
        public void WatchesReadAndWriteParameters()
        {
            var legacy = ConnectLegacy();
            legacy.Load(ModbusCommandsInfo.Default, 1, false);
            var info = CommissioningInfo.Load(Directory.GetFiles(Path.Combine(StandIns.SampleProduct, "package", "mem_layout"), "*.stc").First());

            var setpoint = Watch(legacy, info, "Setpoint");
            Assert.True(setpoint.Read(out ValueUnion? value));
            Assert.Equal(21.5f, value.Value.REAL);
            Assert.True(setpoint.Write(new ValueUnion(23.4f)));
            Assert.True(setpoint.Read(out value));
            Assert.Equal(23.4f, value.Value.REAL, 3);

            var hours = Watch(legacy, info, "OperatingHours");
            Assert.True(hours.Read(out value));
            Assert.Equal(1234ul, value.Value.ULINT);
            Assert.False(hours.Write(new ValueUnion(1L)));

            var zone = Watch(legacy, info, "Clock_Zone");
            Assert.Equal(32, zone.Capacity);
            Assert.True(zone.Read(out value));
            Assert.Equal("UTC", value.Value.STRING);
            Assert.True(zone.Write(new ValueUnion("CET-1CEST,M3.5.0,M10.5.0/3")));
            Assert.True(zone.Read(out value));
            Assert.Equal("CET-1CEST,M3.5.0,M10.5.0/3", value.Value.STRING);

            var unitOn = Watch(legacy, info, "UnitOn");
            Assert.True(unitOn.Read(out value));
            Assert.True(value.Value.BOOL);
            Assert.True(unitOn.Write(new ValueUnion(false)));
            Assert.True(unitOn.Read(out value));
            Assert.False(value.Value.BOOL);

            var fanSpeed = Watch(legacy, info, "FanSpeed");
            Assert.True(fanSpeed.Write(new ValueUnion(-5L)));
            Assert.True(fanSpeed.Read(out value));
            Assert.Equal(-5, value.Value.INT);
        }

        [Fact]
        public void MonitoringReadsEveryWatchInBlocksWithinTheLimits()
        {
            var legacy = ConnectLegacy();
            legacy.Load(new ModbusCommandsInfo { ReadHoldingRegisters = 16, ReadCoils = 2 }, 1, false);
            var info = CommissioningInfo.Load(Directory.GetFiles(Path.Combine(StandIns.SampleProduct, "package", "mem_layout"), "*.stc").First());
            var layout = info.GetLayout(CommissioningLayoutType.Modbus).First();
            var watches = layout.Parameters.Select(item => new ModbusWatch(legacy.ModbusManager, info.GetParameter(item.Name), item, ModbusParameterPriority.Normal) { IsMonitored = true }).ToList();

            var reads = new List<byte[]>();
            legacy.ModbusMaster.Transport.WriteExecuted += (sender, e) => { lock (reads) reads.Add(e.Message.ProtocolDataUnit); };
            var completed = new ManualResetEventSlim();
            legacy.ModbusManager.FirstMonitoringCompleted += (sender, e) => completed.Set();
            legacy.ModbusManager.StartMonitoring();
            Assert.True(completed.Wait(10000));
            legacy.ModbusManager.StopMonitoring();

            Assert.All(watches, watch => Assert.NotNull(Assert.Single(watch.Values).Value));
            Assert.Equal(32.5f, watches.Single(watch => watch.Offset == 0 && watch.Kind == 3).Values[0].Value.Value.REAL);
            lock (reads)
            {
                Assert.All(reads.Where(pdu => pdu[0] == 3), pdu => Assert.InRange((pdu[3] << 8) | pdu[4], 1, 16));
                Assert.All(reads.Where(pdu => pdu[0] == 1), pdu => Assert.InRange((pdu[3] << 8) | pdu[4], 1, 2));
                Assert.Equal(3, reads.Count(pdu => pdu[0] == 3));
            }
        }

        [Fact]
        public void FirmwareIsWrittenThroughTheBootloader()
        {
            var master = ModbusSerialMaster.CreateRtu(new TcpStreamResource(rtuPort));
            resources.Add(master);
            var manager = new BootLoaderManager(master);
            Directory.CreateDirectory(appFolder);
            Assert.Equal(OperationResponse.Request, manager.Start(appFolder).Response);

            var image = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(appFolder, "1.bin"), image);
            long uploaded = 0;
            manager.Progress += (sender, e) => { Assert.Equal(image.Length, e.TotalBytes); uploaded = e.UploadedBytes; };

            var result = manager.Start(appFolder);

            Assert.Equal(OperationResponse.Ok, result.Response);
            Assert.Equal(image.Length, uploaded);
            Assert.Equal(Controller.ModbusSlave.HwCode, ModbusManager.ReportSlaveID(master, 1).Data.HWCode);
            Assert.Equal(new ushort[] { 215 }, master.ReadHoldingRegisters(1, 0, 1));
        }

        [Fact]
        public void ExceptionRepliesEndTheMonitoringWithConnectionLost()
        {
            var legacy = ConnectLegacy();
            legacy.Load(ModbusCommandsInfo.Default, 1, false);
            var parameter = new ParameterInfo { Name = "Missing", DataKind = DataKind.UINT };
            new ModbusWatch(legacy.ModbusManager, parameter, new ParameterLayoutInfo { Name = "Missing", Kind = 2, Offset = 200 }, ModbusParameterPriority.RealTime) { IsMonitored = true };

            ModbusManager.ModbusExceptionEventArgs lost = null;
            var disconnected = new ManualResetEventSlim();
            legacy.Disconnected += (sender, e) => { lost = e; disconnected.Set(); };
            legacy.ModbusManager.StartMonitoring();

            Assert.True(disconnected.Wait(10000));
            Assert.Equal(0x83, lost.Response.FunctionCode);
            Assert.False(legacy.ModbusManager.IsMonitoring);
        }
    }
}
