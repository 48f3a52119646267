// Stand-in for the building-automation controller (a Modbus slave), written from what the app sends and
// reads (Mobile/Legacy/LegacyManager.cs, Services/MobileWorkspace*.cs, Modbus/*.cs): the parameter memory
// built from the product's .stc, FC 1-6, 15, 16, 17 (report slave id), 20 (read file record, see
// DeviceFiles) and 105 (date-time); the bootloader frames go to BootLoader. Writing the alarm reset clears the
// active alarms, writing the log reset empties the alarm history and the data logs.
// FC17 reports a plain v3 device: HWCode 0x0300 (0x01E9 in boot mode), MachineType 0x0100, so that
// GetCurrentDeviceTypeFromSlaveIdResponse finds no ACU/BCU/HEOS/CPCO/PCO, then the v3 standard section
// (serial) and the Applica section that Workspace_Load needs for the product paths.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Targeting;

namespace Controller
{
    /// <summary>
    /// Answers Modbus protocol data units (function code and data) from a memory image of four tables
    /// </summary>
    public class ModbusSlave
    {
        public const ushort HwCode = 0x0300;
        public const ushort BootHwCode = 0x01E9;
        public const ushort MachineType = 0x0100;
        public const ushort FwRelease = 0x0102;
        public const ulong Serial = 0x00A1B2C3D4E5F607;

        /// <summary>
        /// A parameter and its place in the Modbus layout
        /// </summary>
        private class Binding
        {
            public ParameterInfo Parameter;
            public ParameterLayoutInfo Layout;
        }

        // Coils, discrete inputs, holding registers, input registers (layout Kind 0..3); bits are 0 or 1
        private readonly ushort[][] tables = new ushort[4][];
        private readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();
        private readonly byte[] slaveId;
        private TimeSpan clockOffset;
        private double lastTrigger;

        public CommissioningInfo Info { get; }

        public DeviceFiles Files { get; }

        public BootLoader Boot { get; }

        /// <summary>
        /// The controller's clock (UTC), which the app may set
        /// </summary>
        public DateTime Clock => DateTime.UtcNow + clockOffset;

        public ModbusSlave(string productFolder, bool bootMode)
        {
            var manifest = ProductManifest.Load(Path.Combine(productFolder, "manifest.xml"));
            var stcPath = Directory.GetFiles(Path.Combine(productFolder, "package", "mem_layout"), "*.stc").First();
            Info = CommissioningInfo.Load(stcPath);

            var layout = Info.GetLayout(CommissioningLayoutType.Modbus).FirstOrDefault() ?? new CommissioningLayoutInfo();
            for (int kind = 0; kind < 4; kind++)
            {
                var items = layout.Parameters.Where(item => item.Kind == kind);
                tables[kind] = new ushort[items.Select(item => (int)item.Offset + (kind < 2 ? 1 : item.Dimension)).DefaultIfEmpty(0).Max()];
            }
            foreach (var item in layout.Parameters)
            {
                var parameter = Info.GetParameter(item.Name);
                if (parameter == null)
                {
                    continue;
                }
                var binding = new Binding { Parameter = parameter, Layout = item };
                bindings[parameter.Name] = binding;
                SetValue(binding, parameter.DefaultValue ?? string.Empty);
            }
            lastTrigger = GetValue(Find(ParameterAttributes.SyncDateAndTime));

            slaveId = ReportSlaveId(manifest, layout);
            Boot = new BootLoader(bootMode);
            Files = new DeviceFiles(this, File.ReadAllBytes(stcPath), Directory.GetFiles(Path.Combine(productFolder, "device"), "*.stlang"));
        }

        /// <summary>
        /// Answers a request; the reply is a protocol data unit too (an exception reply on error)
        /// </summary>
        public byte[] Handle(byte[] pdu)
        {
            lock (this)
            {
                byte fc = pdu.FirstOrDefault();
                bool standard = (fc >= 1 && fc <= 6) || fc == 15 || fc == 16 || fc == 17 || fc == 20 || fc == 105;
                try
                {
                    if (fc != 17 && (Boot.Active || (!standard && pdu.Length == 2 && pdu[1] == 0)))
                    {
                        return Boot.Handle(pdu);
                    }
                    switch (fc)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            return Read(pdu);
                        case 5:
                        case 6:
                        case 15:
                        case 16:
                            var reply = Write(pdu);
                            CheckTimeSet();
                            CheckResets();
                            return reply;
                        case 17:
                            var data = (byte[])slaveId.Clone();
                            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(6), Boot.Active ? BootHwCode : HwCode);
                            return new byte[] { 17, (byte)data.Length }.Concat(data).ToArray();
                        case 20:
                            return Files.ReadFileRecord(pdu);
                        case 105:
                            var text = Encoding.ASCII.GetBytes(Clock.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
                            return new byte[] { 105, (byte)text.Length }.Concat(text).ToArray();
                        default:
                            return Error(fc, 1);
                    }
                }
                catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException)
                {
                    // A request shorter than its function code needs
                    return Error(fc, 3);
                }
            }
        }

        /// <summary>
        /// Modbus exception reply
        /// </summary>
        public static byte[] Error(byte fc, byte code)
        {
            return new byte[] { (byte)(fc | 0x80), code };
        }

        /// <summary>
        /// Value of a parameter: its registers (high word first) times the layout factor; 0 if not in the layout
        /// </summary>
        public double GetValue(string name)
        {
            return bindings.TryGetValue(name ?? string.Empty, out var binding) ? GetValue(binding) : 0;
        }

        private double GetValue(Binding binding)
        {
            if (binding == null)
            {
                return 0;
            }
            var table = tables[binding.Layout.Kind];
            int offset = (int)binding.Layout.Offset;
            if (binding.Layout.Kind < 2)
            {
                return table[offset];
            }
            if (binding.Parameter.DataKind == DataKind.BOOL)
            {
                return (table[offset] >> (int)binding.Layout.Bit) & 1;
            }
            long raw = 0;
            for (int i = 0; i < binding.Layout.Dimension; i++)
            {
                raw = (raw << 16) | table[offset + i];
            }
            int shift = 64 - 16 * binding.Layout.Dimension;
            if (shift > 0 && (binding.Parameter.DataKind & (DataKind.ANY_SIGNED | DataKind.ANY_REAL | DataKind.ANY_DURATION)) != 0)
            {
                raw = (raw << shift) >> shift;
            }
            return raw * binding.Layout.Factor;
        }

        private void SetValue(Binding binding, string text)
        {
            if ((binding.Parameter.DataKind & DataKind.ANY_STRING) != 0)
            {
                var chars = Encoding.ASCII.GetBytes(text);
                for (int i = 0; i < binding.Layout.Dimension; i++)
                {
                    int high = 2 * i < chars.Length ? chars[2 * i] : 0;
                    int low = 2 * i + 1 < chars.Length ? chars[2 * i + 1] : 0;
                    tables[binding.Layout.Kind][binding.Layout.Offset + i] = (ushort)((high << 8) | low);
                }
                return;
            }
            double value = bool.TryParse(text, out bool flag) ? (flag ? 1 : 0)
                : double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : 0;
            SetValue(binding, value);
        }

        private void SetValue(Binding binding, double value)
        {
            var table = tables[binding.Layout.Kind];
            int offset = (int)binding.Layout.Offset;
            if (binding.Layout.Kind < 2)
            {
                table[offset] = (ushort)(value != 0 ? 1 : 0);
            }
            else if (binding.Parameter.DataKind == DataKind.BOOL)
            {
                int mask = 1 << (int)binding.Layout.Bit;
                table[offset] = (ushort)(value != 0 ? table[offset] | mask : table[offset] & ~mask);
            }
            else
            {
                long raw = (long)Math.Round(value / binding.Layout.Factor);
                for (int i = 0; i < binding.Layout.Dimension; i++)
                {
                    table[offset + i] = (ushort)(raw >> (16 * (binding.Layout.Dimension - 1 - i)));
                }
            }
        }

        private Binding Find(ParameterAttributes attribute)
        {
            return bindings.Values.FirstOrDefault(item => (item.Parameter.Attributes & (uint)attribute) != 0);
        }

        /// <summary>
        /// The app sets the time by writing the DateSet parameter (seconds from 1970), then toggling the DateTrigger one
        /// </summary>
        private void CheckTimeSet()
        {
            var trigger = GetValue(Find(ParameterAttributes.SyncDateAndTime));
            var date = Find(ParameterAttributes.DateAndTime);
            if (trigger != lastTrigger && date != null)
            {
                clockOffset = DateAndTime.Parse((ulong)GetValue(date)) - DateTime.UtcNow;
            }
            lastTrigger = trigger;
        }

        /// <summary>
        /// The alarm reset clears the active alarms, the log reset empties the alarm history and the data logs; each
        /// falls back to 0 once done
        /// </summary>
        private void CheckResets()
        {
            var alarmReset = Find(ParameterAttributes.AlarmMasterReset);
            if (GetValue(alarmReset) != 0)
            {
                foreach (var alarm in Info.AlarmsActive.Where(alarm => bindings.ContainsKey(alarm.Name)))
                {
                    SetValue(bindings[alarm.Name], 0);
                }
                SetValue(alarmReset, 0);
            }
            var logReset = Find(ParameterAttributes.LogAlarmReset);
            if (GetValue(logReset) != 0)
            {
                Files.Clear();
                SetValue(logReset, 0);
            }
        }

        private byte[] Read(byte[] pdu)
        {
            byte fc = pdu[0];
            int start = BinaryPrimitives.ReadUInt16BigEndian(pdu.AsSpan(1));
            int count = BinaryPrimitives.ReadUInt16BigEndian(pdu.AsSpan(3));
            var table = tables[fc - 1];
            if (count < 1 || count > (fc <= 2 ? 2000 : 125))
            {
                return Error(fc, 3);
            }
            if (start + count > table.Length)
            {
                return Error(fc, 2);
            }

            // The clock parameter (DateGet) shows the controller's time
            var clock = Find(ParameterAttributes.CurrentDateAndTime);
            if (clock != null)
            {
                SetValue(clock, DateAndTime.ToSeconds(Clock));
            }

            var reply = new byte[2 + (fc <= 2 ? (count + 7) / 8 : 2 * count)];
            reply[0] = fc;
            reply[1] = (byte)(reply.Length - 2);
            for (int i = 0; i < count; i++)
            {
                if (fc > 2)
                {
                    BinaryPrimitives.WriteUInt16BigEndian(reply.AsSpan(2 + 2 * i), table[start + i]);
                }
                else if (table[start + i] != 0)
                {
                    reply[2 + i / 8] |= (byte)(1 << (i % 8));
                }
            }
            return reply;
        }

        private byte[] Write(byte[] pdu)
        {
            byte fc = pdu[0];
            int start = BinaryPrimitives.ReadUInt16BigEndian(pdu.AsSpan(1));
            int count = fc == 5 || fc == 6 ? 1 : BinaryPrimitives.ReadUInt16BigEndian(pdu.AsSpan(3));
            var table = tables[fc == 5 || fc == 15 ? 0 : 2];
            if (count < 1 || (fc == 15 && pdu[5] != (count + 7) / 8) || (fc == 16 && pdu[5] != 2 * count))
            {
                return Error(fc, 3);
            }
            if (start + count > table.Length)
            {
                return Error(fc, 2);
            }
            for (int i = 0; i < count; i++)
            {
                switch (fc)
                {
                    case 5:
                        table[start] = (ushort)(pdu[3] == 0xFF ? 1 : 0);
                        break;
                    case 6:
                        table[start] = BinaryPrimitives.ReadUInt16BigEndian(pdu.AsSpan(3));
                        break;
                    case 15:
                        table[start + i] = (ushort)((pdu[6 + i / 8] >> (i % 8)) & 1);
                        break;
                    default:
                        table[start + i] = BinaryPrimitives.ReadUInt16BigEndian(pdu.AsSpan(6 + 2 * i));
                        break;
                }
            }
            return pdu.Take(5).ToArray();
        }

        /// <summary>
        /// FC17 payload as ModbusReportSlaveData parses it: 21 standard bytes, the v3 standard section at 21,
        /// then from 32 the Applica section [length][type 1][version]
        /// </summary>
        private byte[] ReportSlaveId(ProductManifest manifest, CommissioningLayoutInfo layout)
        {
            var data = new byte[32 + 94];
            data[0] = 1;                    // slave id
            data[1] = 0xFF;                 // run indicator: on
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(2), MachineType);
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(4), FwRelease);
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(6), HwCode);
            data[10] = 125;                 // registers per read
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(11), 2000);
            data[16] = 1;                   // application release
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(17), 1);

            // v3 standard section: back compatibility 0, protocol revision, serial (UUID)
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(22), 3);
            BinaryPrimitives.WriteUInt64BigEndian(data.AsSpan(24), Serial);

            // Applica section: GUIDs in big-endian field order; no OV OEM/machine code
            data[32] = 94;
            data[33] = 1;
            data[34] = 1;
            Guid.Parse(manifest.ProjectID).ToByteArray(true).CopyTo(data, 35);
            ProjectVersionHelper.ToByteArray(manifest.ProjectVersion).CopyTo(data, 51);
            Guid.Parse(manifest.OemID).ToByteArray(true).CopyTo(data, 55);
            var machineCode = Encoding.UTF8.GetBytes(manifest.MachineCode ?? string.Empty);
            Array.Copy(machineCode, 0, data, 71, Math.Min(16, machineCode.Length));
            BinaryPrimitives.WriteUInt16BigEndian(data.AsSpan(119), (ushort)layout.Id);
            BinaryPrimitives.WriteUInt32BigEndian(data.AsSpan(121), Info.Info?.Crc ?? 0);
            data[125] = 0;                  // unit of measure zone
            return data;
        }
    }
}
