using ObvaVex.Commissioning.Mobile.NFC.DataModels;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ObvaVex.Commissioning.Mobile.NFC
{
    /// <summary>
    /// The watch of a parameter in the data area of the NFC tag, placed by its layout. The value is the
    /// one of the last tag read; a write changes the section, which the manager writes at the next
    /// write request.
    /// </summary>
    public class NFCWatch : IWatch
    {
        #region Fields

        private readonly BaseNFCManager nfcManager;
        private readonly ParameterInfo parameterInfo;
        private readonly ParameterLayoutInfo layoutInfo;
        private readonly NFCMemorySection section;
        private readonly byte mask; // the bit of a BOOL in its byte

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

        /// <summary>
        /// Gets the data kind of the parameter.
        /// </summary>
        public DataKind DataKind => parameterInfo.DataKind;

        /// <summary>
        /// Gets the capacity of the value: the layout dimension.
        /// </summary>
        public int Capacity => layoutInfo.Dimension;

        /// <summary>
        /// Gets or sets if the section is filled at each read of the tag.
        /// </summary>
        public bool IsMonitored
        {
            get { return isMonitored; }
            set
            {
                if (isMonitored == value) return;

                isMonitored = value;

                if (isMonitored)
                    nfcManager.AddSection(section);
                else
                    nfcManager.RemoveSection(section);
            }
        }

        /// <summary>
        /// Gets the values read.
        /// </summary>
        public IReadOnlyList<WatchValue> Values => values.AsReadOnly();

        /// <summary>
        /// Gets if a write only queues the value: the tag is written at the next write request.
        /// </summary>
        public bool QueuesWrite => true;

        #endregion

        #region Constructors

        public NFCWatch(BaseNFCManager nfcManager, ParameterInfo parameterInfo, ParameterLayoutInfo layoutInfo)
        {
            this.nfcManager = nfcManager;
            this.parameterInfo = parameterInfo;
            this.layoutInfo = layoutInfo;

            // Sizes as ParameterWatch places a parameter: one bit for a BOOL, one byte for an enumeration
            uint bitSize;
            if (DataKind == DataKind.BOOL)
                bitSize = 1;
            else if (DataKind == DataKind.Enumeration)
                bitSize = 8;
            else if (DataKind.MatchWith(DataKind.ANY_STRING))
                bitSize = DataTypeConverter.GetStringSize(Capacity, DataKind) * 8;
            else
                bitSize = DataKind.GetSizeBit().DivideSize(8) * 8;

            section = new NFCMemorySection(parameterInfo.Name, layoutInfo.Offset, layoutInfo.Bit, bitSize);
            mask = DataKind == DataKind.BOOL ? (byte)(1 << (int)(section.BitOffset % 8)) : (byte)0xFF;
            section.PropertyChanged += Section_PropertyChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the value of the last tag read.
        /// </summary>
        /// <param name="value">The value read, or null.</param>
        /// <returns>True if the tag has been read, otherwise false.</returns>
        public bool Read(out ValueUnion? value)
        {
            value = null;
            if (section.Memory == null) return false;

            value = DataTypeConverter.ConvertBytes(section.Memory, DataKind, mask);
            return true;
        }

        /// <summary>
        /// Puts a value in the section and marks the section to be written.
        /// </summary>
        /// <param name="value">The value to write.</param>
        /// <returns>True if the value fits the section, otherwise false.</returns>
        public bool Write(ValueUnion value)
        {
            byte[] bytes = DataTypeConverter.ConvertValue(value, DataKind, mask);
            int size = (int)(section.BitSize % 8 == 0 ? section.BitSize / 8 : 1);
            if (bytes == null || bytes.Length > size) return false;

            Array.Resize(ref bytes, size);
            // The value queued is not one read from the tag
            section.PropertyChanged -= Section_PropertyChanged;
            section.Memory = bytes;
            section.PropertyChanged += Section_PropertyChanged;
            nfcManager.AddWriteSection(section);
            return true;
        }

        /// <summary>
        /// Records the new value of the section and raises <see cref="ValueChanged"/>.
        /// </summary>
        private void Section_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(NFCMemorySection.Memory) || !Read(out ValueUnion? result)) return;

            WatchValue value = new WatchValue(DateTime.Now, result);

            lock (values)
            {
                values.Clear();
                values.Add(value);
            }

            ValueChanged?.Invoke(this, value);
        }

        #endregion
    }
}
