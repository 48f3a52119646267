/*
 * Manages sign-in to a content service. The stored tenant, user and password are read from
 * IRegistryService into bindable fields, and one command logs in or logs out depending on whether
 * a ContentToken entry is present. Login calls MobileWorkspace.WelsaliaLogin behind a loading
 * overlay and closes the page on success. Logout removes stored entries and clears the fields.
 * After each command, a ButtonText change notification lets bound views re-read the token, which
 * also updates whether the credential fields are enabled.
 */
namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    using System;
    using System.Windows.Input;

    using ObvaVex.Utils;
    using ObvaVex.Components.Commands;
    using ObvaVex.Components.Services;

    using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
    using ObvaVex.Commissioning.Mobile.Services;

    using Resources;
    using ObvaVex.Commissioning.Mobile.Services.Contracts;

    public class WelsaliaViewModel : BaseMobileNavigableViewModel
    {
        #region Private

        /// <summary>
        /// Set while a command runs in the background; further taps return at once until the
        /// finally block clears it.
        /// </summary>
        private bool executingCommand;

        private bool loginCredentialsEnabled;

        private string tenant;
        private string userName;
        private string password;

        private DelegateCommand loginCommand;

        /// <summary>
        /// Resolved once per instance, when the field initializer runs.
        /// </summary>
        private readonly IRegistryService RegistryService = IoC.Instance.Resolve<IRegistryService>();

        #endregion // Private 


        #region Public

        public bool LoginCredentialsEnabled
        {
            get { return loginCredentialsEnabled; }
            set { SetProperty(ref loginCredentialsEnabled, value); }
        }

        public string Tenant
        {
            get { return tenant; }
            // The value is trimmed before it is stored, so callers must pass a non-null string.
            set { SetProperty(ref tenant, value.Trim()); }
        }

        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value.Trim()); }
        }

        /// <summary>
        /// Unlike tenant and user name, the password is stored untrimmed.
        /// </summary>
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }


        /// <summary>
        /// Builds the tenant label, followed by the default URL in quotes and parentheses when one
        /// is configured.
        /// </summary>
        public string TenantPlaceHolder
        {
            get { return ApplicaStrings.Tenant + (string.IsNullOrWhiteSpace(ApplicationConstants.ContentManagerDefaultUrl) ? string.Empty : " (\"" + ApplicationConstants.ContentManagerDefaultUrl + "\")"); }
        }

        public string ButtonText
        {
            // Reading this also sets LoginCredentialsEnabled, so the fields are editable only
            // while no token is stored.
            get
            {
                string token;
                // Try get value   
                RegistryService.TryGetValue<string>("ContentToken", out token, null);
                LoginCredentialsEnabled = string.IsNullOrWhiteSpace(token);
                return string.IsNullOrWhiteSpace(token) ? ApplicaStrings.Login : ApplicaStrings.Logout;
            }
        }


        public ICommand Login => (loginCommand = loginCommand ?? new DelegateCommand(ExecuteCommand));

        #endregion // Public


        #region Constructor

        /// <summary>
        /// A blank stored tenant is replaced by ContentManagerDefaultAutoFill. User and password
        /// take the stored values, with empty strings as the defaults.
        /// </summary>
        public WelsaliaViewModel()
        {
            string tenant_;
            // Try get value   
            RegistryService.TryGetValue<string>("ContentTenant", out tenant_, string.Empty);
            Tenant = string.IsNullOrWhiteSpace(tenant_) ? ApplicationConstants.ContentManagerDefaultAutoFill : tenant_;

            string userName_;
            // Try get value   
            RegistryService.TryGetValue<string>("ContentUser", out userName_, string.Empty);
            UserName = userName_;

            string password_;
            // Try get value   
            RegistryService.TryGetValue<string>("ContentPassword", out password_, string.Empty);
            Password = password_;

            PageTitle = Resources.ApplicaStrings.ContentManager;
        }

        #endregion // Constructor 


        #region Command implementation

        private void ExecuteCommand()
        {
            // Try enter "executing command" state
            if (executingCommand == true)
                return;
            executingCommand = true;


            // Background action
            TaskUtils.DoAction(() =>
            {
                // Failures of login or logout are swallowed, and the finally block still refreshes
                // ButtonText and releases the guard.
                try
                {
                    // If not logged do login else do logout
                    string token;
                    // Try get value   
                    RegistryService.TryGetValue<string>("ContentToken", out token, null);
                    // The token is read again here rather than taken from ButtonText, so the
                    // action follows the current registry state.
                    if (string.IsNullOrWhiteSpace(token))
                        DoLogin();
                    else
                        DoLogout();
                }
                catch
                {
                    // Ignore
                }
                finally
                {
                    // Update UI
                    OnPropertyChanged(nameof(ButtonText));

                    // Reset "executing command" state
                    executingCommand = false;
                }
            }, nameof(ExecuteCommand));
        }

        /// <summary>
        /// All three fields must be non-blank; otherwise a fill-all-fields message appears and
        /// nothing is sent.
        /// </summary>
        private void DoLogin()
        {
            #region Check fields

            // Check empty fields
            if (string.IsNullOrWhiteSpace(Tenant) || string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(Password))
            {
                DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.FillAllFields));
                return;
            }

            #endregion // Check fields


            #region Login

            // A blank result from WelsaliaLogin counts as failure. On success the page closes
            // first, then a confirmation message is shown.
            LoadingService.ExecuteOperation(new LoadingOperation(Resources.ApplicaStrings.PleaseWait,
                                                                 Resources.ApplicaStrings.CheckingAuth), () =>
            {
                // Check result
                if (string.IsNullOrWhiteSpace(MobileWorkspace.WelsaliaLogin(RegistryService, Tenant, UserName, Password)))
                {
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.LoginFail));
                }
                else
                {
                    // Close this page
                    Disappear();
                    // Show message
                    IoC.Instance.Resolve<IDialogService>().ShowMessageAsync(new DialogMessageSettings(ApplicaStrings.LoginSucceeded), 2000);
                }
            });

            #endregion // Login
        }

        /// <summary>
        /// Eight entries are removed, covering the credentials, the token and further settings
        /// beyond them.
        /// </summary>
        private void DoLogout()
        {
            // Remove stored credentials and settings
            RegistryService.Remove("ContentTenant");
            RegistryService.Remove("ContentUser");
            RegistryService.Remove("ContentPassword");
            RegistryService.Remove("ContentToken");
            RegistryService.Remove("ContentEnvironment");
            RegistryService.Remove("PriberoUserEnabled");
            RegistryService.Remove("LoggedAsDeveloper");
            RegistryService.Remove("VerboseDebug");

            // Empty strings rather than null, since the Tenant and UserName setters trim their
            // values.
            Tenant = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
        }

        #endregion // Command implementation
    }
}
