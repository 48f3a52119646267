using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Components.Entities;
using System.ComponentModel;

namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// ViewModel for a profile column in the parameter grid control.
    /// </summary>
    public class ParametersColumnViewModel : NotificableEntity
    {
        bool visible = true, enabled;
        private Language language;
        private string name;
        private Profile profile;
        private string property;
        private int visibleIndex;

        /// <summary>
        /// Gets or sets a value indicating whether this column is enabled.
        /// </summary>
        public bool Enabled
        {
            get => enabled;
            set
            {
                if (SetProperty(ref enabled, value))
                {
                    OnPropertyChanged(nameof(Visible));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the language represented in this column.
        /// </summary>
        public Language Language
        {
            get => language;
            set => SetProperty(ref language, value);
        }

        /// <summary>
        /// Gets or sets the column name.
        /// </summary>
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        /// <summary>
        /// Gets or sets a value indicating the profile represented in this column.
        /// </summary>
        public Profile Profile
        {
            get => profile;
            set => SetProperty(ref profile, value);
        }

        /// <summary>
        /// Gets or sets the column descriptor name.
        /// </summary>
        public string Property
        {
            get => property;
            set => SetProperty(ref property, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this column is visible.
        /// </summary>
        public bool Visible
        {
            get => visible && Enabled;
            set => SetProperty(ref visible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating the visible index of the column.
        /// </summary>
        public int VisibleIndex
        {
            get => visibleIndex;
            set => SetProperty(ref visibleIndex, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParametersColumnViewModel"/> class.
        /// </summary>
        public ParametersColumnViewModel()
        {
        }

        /// <summary>
        /// Sets a language for this column.
        /// </summary>
        /// <param name="language">The language to be bound with this column.</param>
        public void SetLanguage(Language language)
        {
            Name = language.Name;
            Language = language;
            Visible = true;
        }

        /// <summary>
        /// Sets a profile for this column.
        /// </summary>
        /// <param name="profile">The profile to be bound with this column.</param>
        public void SetProfile(Profile profile)
        {
            Name = profile.Name;
            Profile = profile;
            profile.PropertyChanged += OnProfilePropertyChanged;

            Visible = true;
        }

        /// <summary>
        /// Reset this column data.
        /// </summary>
        public void Reset()
        {
            Name = string.Empty;
            if (Profile != null)
            {
                Profile.PropertyChanged -= OnProfilePropertyChanged;
            }
            Profile = null;
            Visible = false;
            Enabled = false;
        }

        void OnProfilePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Profile.Name):
                    Name = Profile.Name;
                    break;
            }
        }
    }
}
