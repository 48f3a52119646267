using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ObvaVex.Commissioning.Mobile.Http
{
    /// <summary>
    /// This class provides an abstraction of the descendent HTTP watches: the watch of a
    /// parameter whose value is read and written through a <see cref="BaseHttpManager"/>,
    /// by the <see cref="HttpSection"/> that the descendent class creates.
    /// </summary>
    public abstract class BaseHttpWatch : IWatch
    {
        #region Fields

        protected readonly BaseHttpManager baseHttpManager;
        protected readonly ParameterInfo parameterInfo;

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
        /// Gets the capacity of the value, in characters for the string kinds.
        /// </summary>
        public int Capacity => DataTypeConverter.STRING_DEFAULT_CAPACITY;

        /// <summary>
        /// Gets the section the value is read through.
        /// </summary>
        public HttpSection HttpSection { get; protected set; }

        /// <summary>
        /// Gets or sets if the value is read at each polling cycle of the manager.
        /// </summary>
        public bool IsMonitored
        {
            get { return isMonitored; }
            set
            {
                if (isMonitored == value) return;

                isMonitored = value;

                if (isMonitored)
                    baseHttpManager.AddReadSection(HttpSection);
                else
                    baseHttpManager.RemoveReadSection(HttpSection);
            }
        }

        /// <summary>
        /// Gets the values read.
        /// </summary>
        public IReadOnlyList<WatchValue> Values => values.AsReadOnly();

        #endregion

        #region Constructors

        protected BaseHttpWatch(BaseHttpManager baseHttpManager, ParameterInfo parameterInfo)
        {
            this.baseHttpManager = baseHttpManager;
            this.parameterInfo = parameterInfo;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts a value received from the controller to the data kind of the parameter.
        /// </summary>
        /// <param name="val">The value received, or null.</param>
        /// <param name="result">The value converted, or null.</param>
        /// <returns>True if the value was converted, otherwise false.</returns>
        public abstract bool TryParse(object val, out ValueUnion? result);

        /// <summary>
        /// Queues a value to be written by the manager.
        /// </summary>
        /// <param name="val">The value to write.</param>
        /// <returns>True if the value was queued.</returns>
        public abstract bool Write(object val);

        /// <summary>
        /// Queues a value to be written by the manager.
        /// </summary>
        /// <param name="val">The value to write.</param>
        /// <returns>True if the value was queued.</returns>
        public virtual bool Write(ValueUnion val)
        {
            return Write(val.ToObject(DataKind));
        }

        /// <summary>
        /// Reads the value from the controller.
        /// </summary>
        /// <param name="value">The value read, or null.</param>
        /// <returns>True if the value was read, otherwise false.</returns>
        public bool Read(out ValueUnion? value)
        {
            value = null;

            if (!baseHttpManager.ReadSection(HttpSection).Result)
            {
                return false;
            }

            return TryParse(HttpSection.Value, out value);
        }

        /// <summary>
        /// Records the new value of the section and raises <see cref="ValueChanged"/>.
        /// </summary>
        protected void HttpSection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(HttpSection.Value)) return;

            if (!TryParse(((HttpSection)sender).Value, out ValueUnion? result)) return;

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
