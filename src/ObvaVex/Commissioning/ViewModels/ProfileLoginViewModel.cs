using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Components.Input;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;

namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// View model used to login with a profile.
    /// </summary>
    public class ProfileLoginViewModel : BaseDialogViewModel
    {
        Profile[] profiles;
        Profile selectedProfile;
        string password;

        /// <summary>
        /// Gets or sets the profiles available in the device.
        /// </summary>
        public Profile[] Profiles
        {
            get => profiles;
            set => SetProperty(ref profiles, value);
        }

        /// <summary>
        /// Gets or sets the selected profile.
        /// </summary>
        public Profile SelectedProfile
        {
            get => selectedProfile;
            set => SetProperty(ref selectedProfile, value);
        }

        /// <summary>
        /// Gets or sets the password to be used.
        /// </summary>
        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileLoginViewModel"/> class.
        /// </summary>
        public ProfileLoginViewModel()
        {
            AddKeyboardAction(InputKey.Enter, () => SetResult(DialogResult.ActionButton));
            Message = ComponentsStrings.RequestPasswordInsert;
        }

        /// <summary>
        /// Clears the password unless the dialog result is positive.
        /// </summary>
        protected override void SetResult(DialogResult result)
        {
            if (result != DialogResult.Positive)
            {
                Password = null;
            }

            base.SetResult(result);
        }
    }
}
