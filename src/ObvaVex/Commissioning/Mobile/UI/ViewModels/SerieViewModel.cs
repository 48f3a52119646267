/*
 * Holds one chart series: its name, label, data points, optional minimum and maximum, color, unit
 * and curve. Each setter goes through SetProperty for change notification.
 */
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Components.Entities;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class SerieViewModel : NotificableEntity
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string label;
        public string Label
        {
            get { return label; }
            set { SetProperty(ref label, value); }
        }

        private List<BaseDataPresentationItem> source;
        public List<BaseDataPresentationItem> Source
        {
            get { return source; }
            set { SetProperty(ref source, value); }
        }

        private double? min;
        /// <summary>
        /// Null means that no minimum was given; Max follows the same rule.
        /// </summary>
        public double? Min
        {
            get { return min; }
            set { SetProperty(ref min, value); }
        }

        private double? max;
        public double? Max
        {
            get { return max; }
            set { SetProperty(ref max, value); }
        }

        /// <summary>
        /// Computed on every read: true if any item in Source reports IsBoolean, and false when
        /// Source is null or empty.
        /// </summary>
        public bool IsBoolean
        {
            get
            {
                return Source?.Any(item => item.IsBoolean) ?? false;
            }
        }

        private string color;
        public string Color
        {
            // The getter returns a fixed default string while no color has been set, so readers
            // never get null. The setter still stores null as given.
            get { return color ?? "#00000000"; }
            set { SetProperty(ref color, value); }
        }

        private string uom;
        public string Uom
        {
            // The getter returns an empty string in place of null.
            get { return uom ?? string.Empty; }
            set { SetProperty(ref uom, value); }
        }

        private string curve;
        public string Curve
        {
            get { return curve; }
            set { SetProperty(ref curve, value); }
        }
    }
}
