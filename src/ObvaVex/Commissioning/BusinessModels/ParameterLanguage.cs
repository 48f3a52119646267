using ObvaVex.Components.Entities;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Represents the text of a workspace parameter in a <see cref="BusinessModels.Language"/>.
    /// </summary>
    public class ParameterLanguage : NotificableEntity
    {
        #region Properties
        /// <summary>
        /// Gets the workspace parameter.
        /// </summary>
        public Parameter Parameter { get; }

        /// <summary>
        /// Gets the language.
        /// </summary>
        public Language Language { get; }

        /// <summary>
        /// Gets or sets the text of the parameter in the language; an empty text removes it.
        /// </summary>
        public string Text
        {
            get { return Language.GetValue(Parameter.Name); }
            set
            {
                // The language raises its own change event, which sets the text here again
                if (Text != value)
                    Language.SetValue(Parameter.Name, value);

                OnPropertyChanged();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new <see cref="ParameterLanguage"/> instance.
        /// </summary>
        /// <param name="parameter">The workspace parameter.</param>
        /// <param name="language">The language.</param>
        public ParameterLanguage(Parameter parameter, Language language)
        {
            Parameter = parameter;
            Language = language;
        }
        #endregion
    }
}
