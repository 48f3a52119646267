using ObvaVex.Components.Entities;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Represents the membership of a workspace parameter in a <see cref="BusinessModels.Profile"/>.
    /// </summary>
    public class ParameterProfile : NotificableEntity
    {
        #region Properties
        /// <summary>
        /// Gets the workspace parameter.
        /// </summary>
        public Parameter Parameter { get; }

        /// <summary>
        /// Gets the profile.
        /// </summary>
        public Profile Profile { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter belongs to the profile.
        /// </summary>
        public bool Enabled
        {
            get { return Profile.GetParameter(Parameter.Name) != null; }
            set
            {
                if (value == Enabled)
                    return;

                if (value)
                    Profile.AddParameter(new ProfileParameter(Parameter));
                else
                    Profile.RemoveParameter(Parameter.Name);

                OnPropertyChanged();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new <see cref="ParameterProfile"/> instance.
        /// </summary>
        /// <param name="parameter">The workspace parameter.</param>
        /// <param name="profile">The profile.</param>
        public ParameterProfile(Parameter parameter, Profile profile)
        {
            Parameter = parameter;
            Profile = profile;
        }
        #endregion
    }
}
