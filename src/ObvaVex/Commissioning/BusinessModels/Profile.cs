using System.Collections.Generic;
using System.Linq;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Represents a group of parameters.
    /// </summary>
    public class Profile : ParametersManager<ProfileParameter>
    {
        #region Properties
        private string name;
        /// <summary>
        /// Gets or sets the profile name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { SetPropertyModified(ref name, value); }
        }

        private string cloningPassword;
        /// <summary>
        /// Gets or sets the cloning encryption password.
        /// </summary>
        public string CloningPassword
        {
            get { return cloningPassword; }
            set { SetPropertyModified(ref cloningPassword, value); }
        }

        private Parameter password;
        /// <summary>
        /// Gets or sets the profile allocated password.
        /// </summary>
        public Parameter Password
        {
            get { return password; }
            set { SetPropertyModified(ref password, value); }
        }

        private ProfileType type;
        /// <summary>
        /// Gets or sets the profile type.
        /// </summary>
        public ProfileType Type
        {
            get { return type; }
            set { SetPropertyModified(ref type, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new <see cref="Profile"/> instance. Takes the workspace parameters from the provided <paramref name="workspace"/>.
        /// </summary>
        /// <param name="profileData">The profile configuration.</param>
        /// <param name="workspace">The parameters repository.</param>
        public Profile(ProfileData profileData, Workspace workspace = null)
        {
            Name = profileData.Name;
            Type = profileData.Type;
            Password = workspace?.GetParameter(profileData.Password);
            CloningPassword = profileData.CloningPassword;

            foreach (ParameterData item in profileData.Parameters)
            {
                // Get parameter instance from repository
                Parameter parameter = workspace?.GetParameter(item.Name);
                if (parameter == null)
                    parameter = new Parameter(item);

                // Create a linked parameter to give the item different visibility attributes
                ProfileParameter newParameter = new ProfileParameter(parameter) { ReadOnly = item.ReadOnly, VisibilityParameter = workspace?.GetParameter(item.Visibility) };

                // Add attributes
                if (item.Attributes != null && item.Attributes.Any())
                    newParameter.Attributes = item.Attributes;
                if (item.LegacyAttributes != null && item.LegacyAttributes.Any())
                    newParameter.LegacyAttributes = item.LegacyAttributes;

                if (item.Tags != null && item.Tags.Any())
                    parameter.Data.TagsString = string.Join($"{','}", item.Tags);

                // Add imported parameter
                AddParameter(newParameter);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets a <see cref="ProfileData"/> instance from the configuration in this profile.
        /// </summary>
        /// <returns>The <see cref="ProfileData"/> instance.</returns>
        public ProfileData Save()
        {
            // Convert profile parameters
            var items = new List<ParameterData>();
            foreach (var item in Parameters)
            {
                items.Add(new ParameterData()
                {
                    Name = item.Name,
                    ReadOnly = item.ReadOnly,
                    ReadOnlySpecified = item.ReadOnly != item.Data.ReadOnly,
                    Visibility = item.Visibility,
                });
            }

            // Return profile data instance
            return new ProfileData()
            {
                Name = Name,
                Type = Type,
                Password = Password?.Name,
                CloningPassword = CloningPassword,
                Parameters = items.ToArray()
            };
        }
        #endregion
    }
}
