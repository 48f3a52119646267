using ObvaVex.Components.ViewModels;
using ObvaVex.Targeting.BusinessModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace ObvaVex.Targeting.ViewModels
{
    /// <summary>
    /// Represents multi time-values chart data series.
    /// </summary>
    public class MultiTimeValueSerie : BaseViewModel
    {
        public static readonly DateTime DEFAULT_MIN_TIME = DateTime.Now;
        public static readonly DateTime DEFAULT_MAX_TIME = DEFAULT_MIN_TIME.AddMinutes(1);

        #region Properties

        private DateTime maxTime = DEFAULT_MAX_TIME;
        /// <summary>
        /// Gets or sets the maximum time for this serie
        /// </summary>
        public DateTime MaxTime
        {
            get { return maxTime; }
            set { SetProperty(ref maxTime, value); }
        }

        private DateTime minTime = DEFAULT_MIN_TIME;
        /// <summary>
        /// Gets or sets the minimum time for this serie
        /// </summary>
        public DateTime MinTime
        {
            get { return minTime; }
            set { SetProperty(ref minTime, value); }
        }

        private DateTime maxVisibleTime = DEFAULT_MAX_TIME;
        /// <summary>
        /// Gets or sets the maximum visible time for this serie
        /// </summary>
        public DateTime MaxVisibleTime
        {
            get { return maxVisibleTime; }
            set { SetProperty(ref maxVisibleTime, value); }
        }

        private DateTime minVisibleTime = DEFAULT_MIN_TIME;
        /// <summary>
        /// Gets or sets the minimum visible time for this serie
        /// </summary>
        public DateTime MinVisibleTime
        {
            get { return minVisibleTime; }
            set { SetProperty(ref minVisibleTime, value); }
        }

        private readonly BindingList<MultiTimeValuePoint> points = new BindingList<MultiTimeValuePoint>();
        /// <summary>
        /// Gets the list of points
        /// </summary>
        public BindingList<MultiTimeValuePoint> Points => points;
        #endregion

        public void Clear()
        {
            points.Clear();
            MaxTime = DEFAULT_MAX_TIME;
            MinTime = DEFAULT_MIN_TIME;
            MaxVisibleTime = DEFAULT_MAX_TIME;
            MinVisibleTime = DEFAULT_MIN_TIME;
        }

        public void RemoveSerie(IWatch watch)
        {
            foreach (var p in points.Where(p => p.Watch == watch).ToArray())
                points.Remove(p);
        }
    }
}
