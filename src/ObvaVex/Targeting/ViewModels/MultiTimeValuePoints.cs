using ObvaVex.Targeting.BusinessModels;
using System;
using System.Xml.Serialization;

namespace ObvaVex.Targeting.ViewModels
{
    /// <summary>
    /// Represents a list of <see cref="MultiTimeValuePoint"/> for serialization.
    /// </summary>
    [XmlRoot("Points")]
    public class MultiTimeValuePoints
    {

        /// <summary>
        /// Gets or sets the list of points.
        /// </summary>
        [XmlElement("Point")]
        public MultiTimeValuePoint[] Points { get; set; }

    }

    /// <summary>
    /// Represents a MultiTimeValueSerie item.
    /// </summary>
    public class MultiTimeValuePoint
    {
        private IWatch watch;
        /// <summary>
        /// Gets or sets the watch associated to this point.
        /// </summary>
        [XmlIgnore]
        public IWatch Watch
        {
            get { return watch; }
            set
            {
                watch = value;
                Name = watch.ToString();
            }
        }

        /// <summary>
        /// Gets or sets a name associated to the point.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the timestamp associated with this point.
        /// </summary>
        [XmlAttribute]
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets or sets the value represented.
        /// </summary>
        [XmlText]
        public double Value { get; set; }

        /// <summary>
        /// Object constructor.
        /// </summary>
        public MultiTimeValuePoint()
        {

        }

        /// <summary>
        /// Object constructor.
        /// </summary>
        public MultiTimeValuePoint(IWatch watch, DateTime time, double value)
        {
            Watch = watch;
            Time = time;
            Value = value;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} - {2}", Name, Time.ToShortTimeString(), Value);
        }
    }
}
