using ObvaVex.Components.Entities;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Represents a tag given to the parameters, used to filter them.
    /// </summary>
    public class ParameterTag : NotificableEntity
    {
        #region Properties
        /// <summary>
        /// Gets the tag name.
        /// </summary>
        public string Name { get; }

        private bool enabled;
        /// <summary>
        /// Gets or sets a value indicating whether the parameters with this tag are shown.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { SetProperty(ref enabled, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new <see cref="ParameterTag"/> instance.
        /// </summary>
        /// <param name="name">The tag name.</param>
        public ParameterTag(string name)
        {
            Name = name;
        }
        #endregion

        #region Methods
        /// <inheritdoc />
        public override string ToString()
        {
            return Name;
        }
        #endregion
    }
}
