using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObvaVex.Commissioning.Mobile.Modbus
{
    /// <summary>
    /// The watch of a parameter read and written through a <see cref="ModbusManager"/>, at the place its Modbus layout gives:
    /// Kind 0 coil, 1 discrete input, 2 holding register, 3 input register; Offset; Dimension registers (high word first
    /// for <see cref="Endianness.BigEndian"/>); the value is the registers times Factor; a STRING takes 2 characters per
    /// register, high byte first; a BOOL in a register is its Bit.
    /// </summary>
    public class ModbusWatch : IWatch
    {
        #region Fields

        private readonly ModbusManager modbusManager;
        private readonly ParameterInfo parameterInfo;
        private readonly ParameterLayoutInfo layoutInfo;

        private readonly List<WatchValue> values = new List<WatchValue>(); // only the latest value read

        private bool isMonitored;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a new value is read.
        /// </summary>
        public event EventHandler<WatchValue> ValueChanged;

        #endregion

        #region Properties

        public DataKind DataKind => parameterInfo.DataKind;

        /// <summary>
        /// Gets the capacity of the value: 2 characters per register for the string kinds.
        /// </summary>
        public int Capacity => (DataKind & DataKind.ANY_STRING) != 0 ? 2 * layoutInfo.Dimension : DataTypeConverter.STRING_DEFAULT_CAPACITY;

        public ModbusParameterPriority Priority { get; }

        /// <summary>
        /// Gets the Modbus table: 0 coils, 1 discrete inputs, 2 holding registers, 3 input registers.
        /// </summary>
        public int Kind => layoutInfo.Kind;

        public ushort Offset => (ushort)layoutInfo.Offset;

        /// <summary>
        /// Gets the number of coils or registers the value takes.
        /// </summary>
        public ushort Count => (ushort)(Kind < 2 ? 1 : Math.Max(1, layoutInfo.Dimension));

        /// <summary>
        /// Gets or sets if the value is read by the polling of the manager.
        /// </summary>
        public bool IsMonitored
        {
            get { return isMonitored; }
            set
            {
                if (isMonitored == value) return;

                isMonitored = value;

                if (isMonitored)
                    modbusManager.AddWatch(this);
                else
                    modbusManager.RemoveWatch(this);
            }
        }

        public IReadOnlyList<WatchValue> Values
        {
            get
            {
                lock (values)
                {
                    return values.ToList().AsReadOnly();
                }
            }
        }

        #endregion

        #region Constructors

        public ModbusWatch(ModbusManager modbusManager, ParameterInfo parameterInfo, ParameterLayoutInfo layoutInfo, ModbusParameterPriority priority)
        {
            this.modbusManager = modbusManager;
            this.parameterInfo = parameterInfo;
            this.layoutInfo = layoutInfo;
            Priority = priority;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the value from the device.
        /// </summary>
        public bool Read(out ValueUnion? value)
        {
            value = null;
            ushort[] data = modbusManager.Read(this);
            if (data == null)
            {
                return false;
            }
            value = Decode(data);
            return true;
        }

        /// <summary>
        /// Writes a value to the device.
        /// </summary>
        public bool Write(ValueUnion value)
        {
            ushort[] data;
            if (Kind == 2 && DataKind == DataKind.BOOL)
            {
                // The other bits of the register keep their value
                data = modbusManager.Read(this);
                if (data == null)
                {
                    return false;
                }
                ushort mask = (ushort)(1 << (int)layoutInfo.Bit);
                data[0] = (ushort)(value.BOOL ? data[0] | mask : data[0] & ~mask);
            }
            else
            {
                data = Encode(value);
            }
            return modbusManager.Write(this, data);
        }

        /// <summary>
        /// Records the value read by the manager's polling and raises <see cref="ValueChanged"/>.
        /// </summary>
        internal void Update(ushort[] data)
        {
            WatchValue value = new WatchValue(DateTime.Now, Decode(data));

            lock (values)
            {
                values.Clear();
                values.Add(value);
            }

            ValueChanged?.Invoke(this, value);
        }

        /// <summary>
        /// The value of the coil (0 or 1) or of the <see cref="Count"/> registers.
        /// </summary>
        private ValueUnion Decode(ushort[] data)
        {
            if ((DataKind & DataKind.ANY_STRING) != 0)
            {
                byte[] chars = data.SelectMany(item => new[] { (byte)(item >> 8), (byte)item }).TakeWhile(item => item != 0).ToArray();
                return new ValueUnion(Encoding.ASCII.GetString(chars));
            }
            if (DataKind == DataKind.BOOL)
            {
                return new ValueUnion(Kind < 2 ? data[0] != 0 : ((data[0] >> (int)layoutInfo.Bit) & 1) != 0);
            }

            long raw = 0;
            for (int i = 0; i < data.Length; i++)
            {
                raw |= (long)data[i] << (16 * (layoutInfo.Endianness == Endianness.BigEndian ? data.Length - 1 - i : i));
            }
            int shift = 64 - 16 * data.Length;
            if (Kind >= 2 && shift > 0 && (DataKind & (DataKind.ANY_SIGNED | DataKind.ANY_REAL | DataKind.ANY_DURATION)) != 0)
            {
                raw = (raw << shift) >> shift;
            }

            if (DataKind == DataKind.REAL)
                return new ValueUnion((float)(raw * layoutInfo.Factor));
            if (DataKind == DataKind.LREAL)
                return new ValueUnion(raw * layoutInfo.Factor);
            if (layoutInfo.Factor != 1)
                return new ValueUnion((long)Math.Round(raw * layoutInfo.Factor));
            return DataTypeConverter.ConvertBytes(BitConverter.GetBytes(raw), DataKind, 1);
        }

        /// <summary>
        /// The coil (0 or 1) or the <see cref="Count"/> registers of a value.
        /// </summary>
        private ushort[] Encode(ValueUnion value)
        {
            ushort[] data = new ushort[Count];
            if ((DataKind & DataKind.ANY_STRING) != 0)
            {
                byte[] chars = Encoding.ASCII.GetBytes(value.STRING ?? string.Empty);
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = (ushort)(((2 * i < chars.Length ? chars[2 * i] : 0) << 8) | (2 * i + 1 < chars.Length ? chars[2 * i + 1] : 0));
                }
                return data;
            }
            if (DataKind == DataKind.BOOL)
            {
                data[0] = (ushort)(value.BOOL ? 1 : 0);
                return data;
            }

            long raw;
            if ((DataKind & DataKind.ANY_REAL) != 0 || layoutInfo.Factor != 1)
            {
                raw = (long)Math.Round(value.ToValue<double>(DataKind) / layoutInfo.Factor);
            }
            else
            {
                byte[] bytes = new byte[8];
                DataTypeConverter.ConvertValue(value, DataKind, 1)?.CopyTo(bytes, 0);
                raw = BitConverter.ToInt64(bytes, 0);
            }
            if (Kind < 2)
            {
                data[0] = (ushort)(raw != 0 ? 1 : 0);
                return data;
            }
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (ushort)(raw >> (16 * (layoutInfo.Endianness == Endianness.BigEndian ? data.Length - 1 - i : i)));
            }
            return data;
        }

        #endregion
    }
}
