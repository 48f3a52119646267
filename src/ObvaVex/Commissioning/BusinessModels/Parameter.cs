using System.Collections.ObjectModel;
using System.Linq;
using Pribero.Compiler.DataModel;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Services;
using ObvaVex.Components.Entities;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;

namespace ObvaVex.Commissioning
{
    /// <summary>
    /// Represents a workspace parameter: its description, its value in the device and in the active configuration.
    /// </summary>
    /// <remarks>
    /// The values are kept as they are in the device; the texts show them in the unit of measure of the selected
    /// conversion zone, and are parsed back to the unit of the device.
    /// </remarks>
    public class Parameter : ValidationEntity
    {
        #region Fields
        private string[] channels;
        private ValueUnion? configurationValueUnion;
        private string configurationValue;
        private ValueUnion? defaultValueUnion;
        private string description;
        private bool isModified;
        private Parameter max;
        private Parameter min;
        private ValueUnion? savedValue;
        private ObservableCollection<ParameterTag> tags;
        private bool? uiVisibility;
        private string value;
        private ValueUnion? valueUnion;
        private Parameter visibilityParameter;
        private IWatch watch;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new <see cref="Parameter"/> instance.
        /// </summary>
        /// <param name="data">The parameter data.</param>
        public Parameter(ParameterData data)
        {
            Data = data;
            defaultValueUnion = ParseValue(data.DefaultValue, data.DataKind);

            // The fields are set directly: the linked parameters forward some properties to their parameter
            tags = new ObservableCollection<ParameterTag>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the parameter data.
        /// </summary>
        public ParameterData Data { get; }

        /// <summary>
        /// Gets the parameter name.
        /// </summary>
        public string Name => Data.Name;

        /// <summary>
        /// Gets or sets the parameter data kind.
        /// </summary>
        public DataKind DataKind
        {
            get => Data.DataKind;
            set
            {
                if (Data.DataKind == value)
                    return;

                Data.DataKind = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DataType));
            }
        }

        /// <summary>
        /// Gets the name of the parameter data kind.
        /// </summary>
        public string DataType => DataKind.ToString();

        /// <summary>
        /// Gets or sets the parameter attributes.
        /// </summary>
        public virtual ParameterAttributes[] Attributes
        {
            get => Data.Attributes ?? new ParameterAttributes[0];
            set
            {
                Data.Attributes = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(AttributesString));
                OnPropertyChanged(nameof(Cloneable));
            }
        }

        /// <summary>
        /// Gets the parameter attributes as text.
        /// </summary>
        public string AttributesString => string.Join(", ", Attributes);

        /// <summary>
        /// Gets or sets the parameter legacy attributes.
        /// </summary>
        public virtual LegacyParameterAttributes[] LegacyAttributes
        {
            get => Data.LegacyAttributes ?? new LegacyParameterAttributes[0];
            set
            {
                Data.LegacyAttributes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is copied in the cloned configurations.
        /// </summary>
        public bool Cloneable
        {
            get => HasAttribute(ParameterAttributes.Cloneable);
            set
            {
                if (value)
                    AddAttribute(ParameterAttributes.Cloneable);
                else
                    RemoveAttribute(ParameterAttributes.Cloneable);
            }
        }

        /// <summary>
        /// Gets or sets the names of the layouts that hold the parameter.
        /// </summary>
        public virtual string[] Channels
        {
            get => channels;
            set
            {
                if (SetProperty(ref channels, value))
                    OnPropertyChanged(nameof(ChannelsString));
            }
        }

        /// <summary>
        /// Gets the names of the layouts that hold the parameter, as text.
        /// </summary>
        public string ChannelsString => Channels == null ? string.Empty : string.Join(", ", Channels);

        /// <summary>
        /// Gets or sets the parameter description in the active language.
        /// </summary>
        public virtual string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        /// <summary>
        /// Gets or sets the parameter that holds the maximum value.
        /// </summary>
        public virtual Parameter Max
        {
            get => max;
            set
            {
                if (SetProperty(ref max, value))
                    OnPropertyChanged(nameof(Limits));
            }
        }

        /// <summary>
        /// Gets or sets the parameter that holds the minimum value.
        /// </summary>
        public virtual Parameter Min
        {
            get => min;
            set
            {
                if (SetProperty(ref min, value))
                    OnPropertyChanged(nameof(Limits));
            }
        }

        /// <summary>
        /// Gets the limits of the value as text; empty when the parameter has no limits.
        /// </summary>
        public string Limits
        {
            get
            {
                string minValue = Min?.Value;
                string maxValue = Max?.Value;
                return string.IsNullOrEmpty(minValue) && string.IsNullOrEmpty(maxValue) ? string.Empty : minValue + ".." + maxValue;
            }
        }

        /// <summary>
        /// Gets or sets the parameter tags.
        /// </summary>
        public virtual ObservableCollection<ParameterTag> Tags
        {
            get => tags;
            set => SetProperty(ref tags, value);
        }

        /// <summary>
        /// Gets or sets the parameter tags, as edited by the user.
        /// </summary>
        public ObservableCollection<ParameterTag> TagsObject
        {
            get => Tags;
            set
            {
                Tags = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the membership of the parameter in each workspace profile, in the order of the profiles.
        /// </summary>
        public ObservableCollection<ParameterProfile> Profiles { get; } = new ObservableCollection<ParameterProfile>();

        /// <summary>
        /// Gets the text of the parameter in each workspace language, in the order of the languages.
        /// </summary>
        public ObservableCollection<ParameterLanguage> Languages { get; } = new ObservableCollection<ParameterLanguage>();

        /// <summary>
        /// Gets or sets the watch that reads and writes the parameter in the device.
        /// </summary>
        public virtual IWatch Watch
        {
            get => watch;
            set
            {
                if (watch == value)
                    return;

                if (watch != null)
                    watch.ValueChanged -= OnWatchValueChanged;

                SetProperty(ref watch, value);

                if (watch != null)
                    watch.ValueChanged += OnWatchValueChanged;
            }
        }

        /// <summary>
        /// Gets or sets the name of the parameter that shows or hides this one.
        /// </summary>
        public virtual string Visibility
        {
            get => Data.Visibility;
            set
            {
                Data.Visibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the parameter that shows or hides this one.
        /// </summary>
        public Parameter VisibilityParameter
        {
            get => visibilityParameter;
            set => SetProperty(ref visibilityParameter, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is shown in the user interface; <see langword="null"/> when unknown.
        /// </summary>
        public bool? UIVisibility
        {
            get => uiVisibility;
            set => SetProperty(ref uiVisibility, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is read-only.
        /// </summary>
        public virtual bool ReadOnly
        {
            get => Data.ReadOnly;
            set
            {
                Data.ReadOnly = value;
                Data.ReadOnlySpecified = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the parameter unit of measure.
        /// </summary>
        public UnitOfMeasure UoM
        {
            get => Data.UoM;
            set
            {
                Data.UoM = value;
                OnPropertyChanged();
                OnConversionZoneChanged();
            }
        }

        /// <summary>
        /// Gets or sets the parameter unit of measure of the ISAI model.
        /// </summary>
        public ISAI_VarUoMT? ISAI_UoM
        {
            get => Data.ISAI_UoM.HasValue ? (ISAI_VarUoMT)Data.ISAI_UoM.Value : (ISAI_VarUoMT?)null;
            set
            {
                Data.ISAI_UoM = value.HasValue ? (long)value.Value : (long?)null;
                OnPropertyChanged();
                OnConversionZoneChanged();
            }
        }

        /// <summary>
        /// Gets the symbol of the unit of measure the values are shown in.
        /// </summary>
        public string UoMSymbol
        {
            get
            {
                if (!string.IsNullOrEmpty(Data.UomSymbol))
                    return Data.UomSymbol;

                return ISAI_UoM.HasValue ? ISAIConversionService.GetConvertedSymbol(ISAI_UoM) : ConversionService.GetSymbol(UoM);
            }
        }

        /// <summary>
        /// Gets or sets the parameter default value.
        /// </summary>
        public ValueUnion? DefaultValueUnion
        {
            get => defaultValueUnion;
            set
            {
                Data.DefaultValue = FormatValue(value, DataKind);
                if (SetProperty(ref defaultValueUnion, value))
                    OnPropertyChanged(nameof(DefaultValue));
            }
        }

        /// <summary>
        /// Gets the text of the parameter default value.
        /// </summary>
        public string DefaultValue => ConvertAndFormatValue(DefaultValueUnion);

        /// <summary>
        /// Gets or sets the parameter current value.
        /// </summary>
        public virtual ValueUnion? ValueUnion
        {
            get => valueUnion;
            set
            {
                if (SetProperty(ref valueUnion, value))
                {
                    OnPropertyChanged(nameof(Value));
                    OnPropertyChanged(nameof(UnionFormatted));
                    OnPropertyChanged(nameof(MultistateValue));
                }

                IsModified = !Equals(valueUnion, SavedValue);
            }
        }

        /// <summary>
        /// Gets or sets the text string to be displayed as the parameter current value.
        /// </summary>
        /// <remarks>
        /// This <see langword="string"/> is also used to store the parameter current value when it cannot be parsed.
        /// </remarks>
        public virtual string Value
        {
            get => ValueUnion.HasValue ? ConvertAndFormatValue(ValueUnion) : value;
            set
            {
                this.value = value;
                ValueUnion = ParseAndConvertValue(nameof(Value), value, true);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the text of the parameter current value.
        /// </summary>
        public string UnionFormatted => ConvertAndFormatValue(ValueUnion);

        /// <summary>
        /// Gets or sets the parameter value when it is saved in the device.
        /// </summary>
        public virtual ValueUnion? SavedValue
        {
            get => savedValue;
            set
            {
                if (SetProperty(ref savedValue, value))
                    OnPropertyChanged(nameof(SavedUnionFormatted));
            }
        }

        /// <summary>
        /// Gets the text of the parameter value saved in the device.
        /// </summary>
        public string SavedUnionFormatted => ConvertAndFormatValue(SavedValue);

        /// <summary>
        /// Gets or sets a value indicating whether the parameter has been modified since it was last read or saved.
        /// </summary>
        public virtual bool IsModified
        {
            get => isModified;
            set => SetProperty(ref isModified, value);
        }

        /// <summary>
        /// Gets or sets the parameter value in the active configuration.
        /// </summary>
        public ValueUnion? ConfigurationValueUnion
        {
            get => configurationValueUnion;
            set => ConfigurationValue = ConvertAndFormatValue(value);
        }

        /// <summary>
        /// Gets or sets the text of the parameter value in the active configuration; empty when the configuration has no value.
        /// </summary>
        public virtual string ConfigurationValue
        {
            get => configurationValueUnion.HasValue ? ConvertAndFormatValue(configurationValueUnion) : configurationValue;
            set
            {
                configurationValue = value;
                if (string.IsNullOrEmpty(value))
                {
                    configurationValueUnion = null;
                    SetPropertyError(nameof(ConfigurationValue));
                }
                else
                {
                    configurationValueUnion = ParseAndConvertValue(nameof(ConfigurationValue), value, true);
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the parameter multistate value. Returns the multistate name if defined, <see langword="null"/> otherwise.
        /// </summary>
        public virtual string MultistateValue
        {
            get
            {
                var multistateService = IoC.Instance.Resolve<MultistateService>();
                return multistateService.HasMultistate(Name) ? multistateService.GetEnumFromValue(Name, Value, DataKind) : null;
            }
        }

        /// <summary>
        /// Gets the unit conversion service.
        /// </summary>
        private static ConversionService ConversionService => IoC.Instance.Resolve<ConversionService>();
        #endregion

        #region Methods
        /// <summary>
        /// Parses the text of a value of the given data kind.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="dataKind">The data kind.</param>
        /// <returns>The value; <see langword="null"/> when the text is not valid.</returns>
        public static ValueUnion? ParseValue(string text, DataKind dataKind)
        {
            string error = DataTypeConverter.TryParseValue(text, dataKind, out ValueUnion value);
            return string.IsNullOrEmpty(error) ? value : (ValueUnion?)null;
        }

        /// <summary>
        /// Formats a value of the given data kind.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="dataKind">The data kind.</param>
        /// <returns>The text; <see langword="null"/> when there is no value.</returns>
        public static string FormatValue(ValueUnion? value, DataKind dataKind)
        {
            return value.HasValue ? DataTypeConverter.FormatValue(value.Value, dataKind) : null;
        }

        /// <summary>
        /// Converts a value of the parameter to the unit of the conversion zone and formats it.
        /// </summary>
        /// <param name="value">The value, in the unit of the device.</param>
        /// <returns>The text; <see langword="null"/> when there is no value.</returns>
        public string ConvertAndFormatValue(ValueUnion? value)
        {
            if (!value.HasValue)
                return null;

            ValueUnion converted = ISAI_UoM.HasValue
                ? ISAIConversionService.ConvertValueFrom(value.Value, DataKind, ISAI_UoM)
                : ConversionService.ConvertValueFrom(value.Value, DataKind, UoM);
            return DataTypeConverter.FormatValue(converted, DataKind);
        }

        /// <summary>
        /// Parses a text in the unit of the conversion zone and converts it to the unit of the device.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="value">The value.</param>
        /// <returns>The error; <see langword="null"/> or empty when the text is valid.</returns>
        public string ParseAndConvertValue(string text, out ValueUnion value)
        {
            string error = DataTypeConverter.TryParseValue(text, DataKind, out value);
            if (string.IsNullOrEmpty(error))
            {
                value = ISAI_UoM.HasValue
                    ? ISAIConversionService.ConvertValueTo(value, DataKind, ISAI_UoM)
                    : ConversionService.ConvertValueTo(value, DataKind, UoM);
            }

            return error;
        }

        /// <summary>
        /// Parses a text in the unit of the conversion zone and converts it to the unit of the device.
        /// Sets or clears the error of the given property.
        /// </summary>
        /// <param name="propertyName">The property the text is given to.</param>
        /// <param name="text">The text.</param>
        /// <param name="checkLimits">Checks the value against the minimum and maximum values.</param>
        /// <returns>The value; <see langword="null"/> when the text is not valid.</returns>
        public ValueUnion? ParseAndConvertValue(string propertyName, string text, bool checkLimits = false)
        {
            ValueUnion? result = null;
            string error = ParseAndConvertValue(text, out ValueUnion value);
            if (string.IsNullOrEmpty(error))
            {
                result = value;

                // A value out of the limits is kept, with its error
                if (checkLimits)
                    error = CheckLimits(value, propertyName);
            }

            SetPropertyError(propertyName, error);
            return result;
        }

        /// <summary>
        /// Reads the parameter value from the device.
        /// </summary>
        /// <param name="value">The value read.</param>
        /// <returns><see langword="true"/> if the value is read.</returns>
        public bool ReadWatchValue(out ValueUnion? value)
        {
            value = null;
            return Watch != null && Watch.Read(out value);
        }

        /// <summary>
        /// Writes the parameter current value to the device. Sets the error of <see cref="Value"/> when it cannot be written.
        /// </summary>
        public virtual void UpdateWatchValue()
        {
            if (Watch == null || !ValueUnion.HasValue || PropertyHasError(nameof(Value)))
                return;

            if (Watch.Write(ValueUnion.Value))
            {
                // A queued write keeps the change until the device is written
                if (Watch.QueuesWrite)
                    return;
                SavedValue = ValueUnion;
                IsModified = false;
            }
            else
            {
                SetPropertyError(nameof(Value), string.Format(Resources.CommissioningStrings.UnableToSetParameter_0, Name));
            }
        }

        /// <summary>
        /// Determines whether the parameter has the given attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        public bool HasAttribute(ParameterAttributes attribute)
        {
            return Attributes.Contains(attribute);
        }

        /// <summary>
        /// Adds an attribute to the parameter.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        public void AddAttribute(ParameterAttributes attribute)
        {
            if (!HasAttribute(attribute))
                Attributes = Attributes.Concat(new[] { attribute }).ToArray();
        }

        /// <summary>
        /// Removes an attribute from the parameter.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        public void RemoveAttribute(ParameterAttributes attribute)
        {
            if (HasAttribute(attribute))
                Attributes = Attributes.Where(item => item != attribute).ToArray();
        }

        /// <summary>
        /// Determines whether the parameter has a tag with the given name.
        /// </summary>
        /// <param name="tag">The tag name.</param>
        public bool HasTag(string tag)
        {
            return Tags.Any(item => item.Name == tag);
        }

        /// <summary>
        /// Notifies that the texts of the values have changed, after a change of the conversion zone.
        /// </summary>
        public void OnConversionZoneChanged()
        {
            OnPropertyChanged(nameof(Value));
            OnPropertyChanged(nameof(UnionFormatted));
            OnPropertyChanged(nameof(SavedUnionFormatted));
            OnPropertyChanged(nameof(ConfigurationValue));
            OnPropertyChanged(nameof(DefaultValue));
            OnPropertyChanged(nameof(Limits));
            OnPropertyChanged(nameof(UoMSymbol));
        }

        /// <summary>
        /// Gets the <see cref="ParameterData"/> of the parameter.
        /// </summary>
        public ParameterData Save()
        {
            return Data;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Checks a value against the minimum and maximum values. In a configuration the limits given by
        /// parameters are their values in the configuration.
        /// </summary>
        /// <returns>The error; <see langword="null"/> when the value is within the limits.</returns>
        private string CheckLimits(ValueUnion value, string propertyName)
        {
            if (!DataKind.MatchWith(DataKind.ANY_NUM))
                return null;

            ValueUnion? minValue = GetLimitValue(Min, propertyName);
            ValueUnion? maxValue = GetLimitValue(Max, propertyName);
            double number = value.ToValue<double>(DataKind);
            if ((minValue.HasValue && number < minValue.Value.ToValue<double>(DataKind)) ||
                (maxValue.HasValue && number > maxValue.Value.ToValue<double>(DataKind)))
                return Targeting.Resources.TargetingStrings.SubRangeOutOfLimit;

            return null;
        }

        private static ValueUnion? GetLimitValue(Parameter limit, string propertyName)
        {
            if (limit == null)
                return null;

            if (propertyName == nameof(ConfigurationValue) && limit.Name != null)
                return limit.ConfigurationValueUnion ?? limit.ValueUnion;

            return limit.ValueUnion;
        }

        private void OnWatchValueChanged(object sender, WatchValue e)
        {
            // A value modified by the user is kept until it is written or restored
            bool modified = IsModified;
            SavedValue = e.Value;
            if (!modified)
                ValueUnion = e.Value;
        }
        #endregion
    }
}
