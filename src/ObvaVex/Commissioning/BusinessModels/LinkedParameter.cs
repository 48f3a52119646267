/*
 * Wraps an existing Parameter and builds its own base from that parameter's Data. Channels,
 * Description, Max, Min, Tags and Watch read and write straight through to the wrapped parameter.
 * Attributes and LegacyAttributes merge values set on the wrapper with the base ones. Every
 * property change on the wrapped parameter is raised again by the wrapper.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// A parameter that is linked to another parameter and can override/merge some properties.
    /// </summary>
    public class LinkedParameter : Parameter
    {
        public Parameter Parameter { get; }

        private Targeting.ParameterAttributes[] attributes;

        public override Targeting.ParameterAttributes[] Attributes
        {
            // The wrapper's own attributes come first, then the base ones, with duplicates
            // removed; with no local array the base value is returned unchanged.
            get => attributes?.Concat(base.Attributes).Distinct().ToArray() ?? base.Attributes;
            set
            {
                if (SetProperty(ref attributes, value))
                {
                    // AttributesString is announced only when SetProperty reports that the local
                    // array actually changed.
                    OnPropertyChanged(nameof(AttributesString));
                }
            }
        }

        private LegacyParameterAttributes[] legacyAttributes;

        public override LegacyParameterAttributes[] LegacyAttributes
        {
            // Same merge as Attributes: local entries first, then base entries without duplicates.
            get => legacyAttributes?.Concat(base.LegacyAttributes).Distinct().ToArray() ?? base.LegacyAttributes;
            set => SetProperty(ref legacyAttributes, value);
        }

        public override string[] Channels
        {
            get => Parameter.Channels;
            set => Parameter.Channels = value;
        }

        public override string Description
        {
            get => Parameter.Description;
            set => Parameter.Description = value;
        }

        public override Parameter Max
        {
            get => Parameter.Max;
            set => Parameter.Max = value;
        }

        public override Parameter Min
        {
            get => Parameter.Min;
            set => Parameter.Min = value;
        }

        public override ObservableCollection<ParameterTag> Tags
        {
            get => Parameter.Tags;
            set => Parameter.Tags = value;
        }

        public override Targeting.BusinessModels.IWatch Watch
        {
            get => Parameter.Watch;
            set => Parameter.Watch = value;
        }

        public LinkedParameter(Parameter parameter) : base(parameter.Data)
        {
            Parameter = parameter;
            // The wrapper stays subscribed to the wrapped parameter, which therefore holds a
            // reference to it through the handler.
            Parameter.PropertyChanged += OnParameterPropertyChanged;
        }

        /// <summary>
        /// Refreshing goes to the wrapped parameter, whose Watch this wrapper exposes.
        /// </summary>
        public override void UpdateWatchValue()
        {
            Parameter.UpdateWatchValue();
        }

        private void OnParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }
    }
}
