using System;
using System.Collections.Generic;
using ObvaVex.Communication;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Components.Entities;

namespace ObvaVex.Targeting.BusinessModels
{
    /// <summary>
    /// Represents the watch of a variable in the memory of a <see cref="RuntimeTarget"/>. Derived
    /// classes place it in memory with <see cref="UpdateLayout"/>; the value is then read and
    /// written through the target's <see cref="RuntimeTarget.Memory"/>, and, while monitored, every
    /// change that the memory monitoring reads is added to <see cref="Values"/> and raised by
    /// <see cref="ValueChanged"/>.
    /// </summary>
    public abstract class RuntimeWatch : NotificableEntity, IWatch
    {
        #region Fields

        /// <summary>
        /// Values read, oldest first. Without sampling it holds only the latest one.
        /// </summary>
        private readonly List<WatchValue> values = new List<WatchValue>();

        /// <summary>
        /// Memory section of the variable; null until the first layout.
        /// </summary>
        private MemorySectionInfo section;

        /// <summary>
        /// Memory the section was added to for monitoring, so it is removed from the same one
        /// after the target reconnects and creates a new memory.
        /// </summary>
        private CommMemory monitoredMemory;

        private RuntimeTarget target;
        private bool isMonitored;
        private DataTypeFormatter selectedFormatter;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a new value is read.
        /// </summary>
        public event EventHandler<WatchValue> ValueChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the capacity of the value, in characters for the string kinds.
        /// </summary>
        public virtual int Capacity => DataTypeConverter.STRING_DEFAULT_CAPACITY;

        /// <summary>
        /// Gets the data kind of the value.
        /// </summary>
        public DataKind DataKind { get; private set; }

        /// <summary>
        /// Gets or sets the expression (the variable name) watched.
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// Gets if the variable lives in the nonvolatile memory of the device.
        /// </summary>
        protected bool IsNonvolatile { get; private set; }

        /// <summary>
        /// Gets or sets if the value is read periodically from the device, by the memory
        /// monitoring of the target.
        /// </summary>
        public bool IsMonitored
        {
            get => isMonitored;
            set
            {
                if (SetProperty(ref isMonitored, value))
                    UpdateMonitoring();
            }
        }

        /// <summary>
        /// Gets or sets if every value read is kept in <see cref="Values"/>; otherwise only the
        /// latest one is kept.
        /// </summary>
        public bool IsSampling { get; set; }

        /// <summary>
        /// Gets or sets the formatter of the text value; the default formatter of the data kind
        /// when none is set.
        /// </summary>
        public DataTypeFormatter SelectedFormatter
        {
            get => selectedFormatter ?? DataTypeFormatter.GetDefaultFormatter(DataKind);
            set => SetProperty(ref selectedFormatter, value);
        }

        /// <summary>
        /// Gets the values read, oldest first.
        /// </summary>
        public IReadOnlyList<WatchValue> Values => values.AsReadOnly();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a watch on the given target.
        /// </summary>
        /// <param name="target">The communication target.</param>
        protected RuntimeWatch(RuntimeTarget target)
        {
            this.target = target;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a copy of this watch.
        /// </summary>
        public abstract RuntimeWatch Clone();

        /// <summary>
        /// Places the watch in the memory of the given target.
        /// </summary>
        /// <param name="target">The communication target.</param>
        public abstract void Update(RuntimeTarget target);

        /// <summary>
        /// Formats the latest value with the given formatter.
        /// </summary>
        /// <param name="formatter">The formatter.</param>
        /// <returns>The text of the value; empty when no value has been read.</returns>
        public string FormatValue(DataTypeFormatter formatter)
        {
            WatchValue last = null;
            lock (values)
            {
                if (values.Count > 0)
                    last = values[values.Count - 1];
            }

            if (last?.Value == null)
                return string.Empty;

            return DataTypeConverter.FormatValue(last.Value.Value, DataKind, formatter);
        }

        /// <summary>
        /// Gets the text of the latest value.
        /// </summary>
        public virtual string GetTextValue()
        {
            return FormatValue(SelectedFormatter);
        }

        /// <summary>
        /// Reads the value from the device.
        /// </summary>
        /// <param name="value">The value read, or null.</param>
        /// <returns>True if the value was read, otherwise false.</returns>
        public bool Read(out ValueUnion? value)
        {
            value = null;

            var memory = target?.Memory;
            if (section == null || memory == null)
                return false;

            // The section raises DataChanged when read, which records the value.
            if (!memory.ReadSection(section))
                return false;

            value = DataTypeConverter.ConvertBytes(section.Data, DataKind, section.Mask);
            return true;
        }

        /// <summary>
        /// Checks a value before it is written.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>The error message, or null or empty when the value is valid.</returns>
        public virtual string ValidateValue(ValueUnion value)
        {
            return DataTypeConverter.ValidateValue(value, DataKind, null, null, Capacity);
        }

        /// <summary>
        /// Writes a value to the device.
        /// </summary>
        /// <param name="value">The value to write.</param>
        /// <returns>True if the value was written, otherwise false.</returns>
        public bool Write(ValueUnion value)
        {
            var memory = target?.Memory;
            if (section == null || memory == null)
                return false;

            var bytes = DataTypeConverter.ConvertValue(value, DataKind, section.Mask);
            return memory.WriteSection(new MemorySectionInfo(section.Address, bytes, section.Mask));
        }

        /// <summary>
        /// Places the watch at the given memory address of the target. A monitored watch moves its
        /// monitoring to the new place.
        /// </summary>
        /// <param name="target">The communication target.</param>
        /// <param name="expression">The expression watched.</param>
        /// <param name="dataKind">The data kind of the value.</param>
        /// <param name="size">The size of the value, in bytes.</param>
        /// <param name="address">The memory address of the value.</param>
        /// <param name="bit">The bit of the value in its byte, for <see cref="DataKind.BOOL"/>.</param>
        /// <param name="nonvolatile">If the value lives in the nonvolatile memory.</param>
        protected void UpdateLayout(RuntimeTarget target, string expression, DataKind dataKind, uint size, uint address, uint bit, bool nonvolatile)
        {
            RemoveMonitoring();
            if (section != null)
                section.DataChanged -= OnSectionDataChanged;

            this.target = target;
            Expression = expression;
            DataKind = dataKind;
            IsNonvolatile = nonvolatile;

            // Only a BOOL is masked: it reads and writes one bit of its byte.
            byte mask = dataKind == DataKind.BOOL ? (byte)(1 << (int)bit) : MemorySectionInfo.DefaultMask;
            section = new MemorySectionInfo(address, size, mask) { Name = expression };
            section.DataChanged += OnSectionDataChanged;

            UpdateMonitoring();
        }

        /// <summary>
        /// Adds the section to, or removes it from, the memory monitoring of the target.
        /// </summary>
        private void UpdateMonitoring()
        {
            RemoveMonitoring();

            if (isMonitored && section != null && target?.Memory != null)
            {
                monitoredMemory = target.Memory;
                monitoredMemory.AddReadSection(section);
            }
        }

        private void RemoveMonitoring()
        {
            if (monitoredMemory != null && section != null)
                monitoredMemory.RemoveReadSection(section);
            monitoredMemory = null;
        }

        /// <summary>
        /// Records the value the memory read for the section and raises <see cref="ValueChanged"/>.
        /// </summary>
        private void OnSectionDataChanged(object sender, MemorySectionChangedArgs e)
        {
            var value = new WatchValue(e.Time, DataTypeConverter.ConvertBytes(e.Data, DataKind, ((MemorySectionInfo)sender).Mask));

            lock (values)
            {
                if (!IsSampling)
                    values.Clear();
                values.Add(value);
            }

            ValueChanged?.Invoke(this, value);
        }

        #endregion
    }
}
