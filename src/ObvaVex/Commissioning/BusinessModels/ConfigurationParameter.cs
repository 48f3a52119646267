/*
 * Wraps a Parameter so that its text Value is parsed into, and formatted from, the inherited
 * ValueUnion, while SavedValue lives on the wrapped Parameter. Every property change of that
 * Parameter is relayed as this object's own.
 */
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Components.Entities;
using ObvaVex.Targeting;
using System.ComponentModel;

namespace ObvaVex.Commissioning.BusinessModels
{
    public class ConfigurationParameter : LinkedParameter
    {

        #region PROPERTIES

        public override ValueUnion? SavedValue
        {
            get => Parameter.SavedValue;
            set => Parameter.SavedValue = value;
        }

        public override string Value
        {
            get => ConvertAndFormatValue(ValueUnion);
            set => ValueUnion = ParseAndConvertValue(nameof(Value), value, true);
        }

        #endregion

        #region CONSTRUCTORS

        public ConfigurationParameter(Parameter parameter) : base(parameter)
        {
            Parameter.PropertyChanged += OnParameterPropertyChanged;
        }

        #endregion

        #region PRIVATE METHODS

        private void OnParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
            // When the wrapped Parameter reports a new SavedValue, such as a verify read-back,
            // IsModified becomes false if the current value equals it. SmartApply then skips this
            // parameter.
            if (e.PropertyName == nameof(Parameter.SavedValue))
                IsModified = !ValueUnion.Equals(SavedValue);
        }

        #endregion
    }

}
