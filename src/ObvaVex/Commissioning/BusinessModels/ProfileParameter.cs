using ObvaVex.Components.Entities;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Represents a parameter imported in a <see cref="Profile"/>.
    /// </summary>
    public class ProfileParameter : LinkedParameter
    {
        #region Constructors
        /// <summary>
        /// Creates a new <see cref="ProfileParameter"/> instance.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public ProfileParameter(Parameter parameter) : base(parameter) { }

        #region Properties
        /// <summary>
        /// Gets or sets the text string to be displayed as the parameter current value.
        /// </summary>
        /// <remarks>
        /// This <see langword="string"/> is also used to store the parameter current value when it has not been still queried from the device.
        /// </remarks>
        public override string ConfigurationValue
        {
            get => Parameter.ConfigurationValue;
            set
            {
                Parameter.ConfigurationValue = value;
                SetPropertyError(nameof(ConfigurationValue), ((ValidationEntity)Parameter).GetPropertyError(nameof(ConfigurationValue)));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter has been modified since it was last read or saved.
        /// </summary>
        public override bool IsModified { get => Parameter.IsModified; set => Parameter.IsModified = value; }

        private bool readOnly;
        /// <summary>
        /// Gets or sets a value indicating whether the parameter is read-only.
        /// </summary>
        public override bool ReadOnly
        {
            get => base.ReadOnly || readOnly; // Set read-only if the parameter or the profile parameter are set as read-only
            set => SetProperty(ref readOnly, value);
        }

        /// <summary>
        /// Gets or sets the text string to be displayed as the parameter current value.
        /// </summary>
        /// <remarks>
        /// This <see langword="string"/> is also used to store the parameter current value when it has not been still queried from the device.
        /// </remarks>
        public override string Value { get => Parameter.Value; set { Parameter.Value = value; SetPropertyError(nameof(Value), ((ValidationEntity)Parameter).GetPropertyError(nameof(Value))); } }

        /// <summary>
        /// Gets or sets the parameter current value.
        /// </summary>
        public override ValueUnion? ValueUnion { get => Parameter.ValueUnion; set => Parameter.ValueUnion = value; }

        /// <summary>
        /// Gets or sets the parameter value when it is saved in the device.
        /// </summary>
        public override ValueUnion? SavedValue { get => Parameter.SavedValue; set => Parameter.SavedValue = value; }
        
        private string visibility;
        /// <summary>
        /// Gets or sets the parameter visibility.
        /// </summary>
        public override string Visibility
        {
            get => visibility;
            set => SetProperty(ref visibility, value);
        }

        /// <summary>
        /// Gets the parameter multistate value. Returns the multistate name if defined, <see langword="null"/> otherwise.
        /// </summary>
        public override string MultistateValue => Parameter.MultistateValue;
        #endregion

        #endregion
    }
}
