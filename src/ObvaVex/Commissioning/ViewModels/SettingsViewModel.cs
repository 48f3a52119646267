/*
 * Backs the settings dialog. It loads language, theme and conversion zone into editable
 * properties, lets the user change them, and writes them to the resolved WorkspaceOptions in
 * SetResult only when the dialog closes with OK. A theme change is applied live as soon as
 * SelectedTheme changes, and any other result reverts it. A saved language change is followed by a
 * restart question. The same view model also builds a license request file from the user fields,
 * imports a .lic pack through the lazily resolved license manager, and drives an authorization
 * panel whose state UpdateAuthorization resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Licensing;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using System.Threading;
using ObvaVex.Components.Resources;
using System.Windows.Input;
using ObvaVex.Commissioning.Services;

namespace ObvaVex.Commissioning.ViewModels
{
	public class SettingsViewModel : BaseDialogViewModel
	{
		public enum Panels { Main, Authorization, License }

		#region fields

        /// <summary>
        /// Options resolved in the constructor; SetResult compares the edited values against it and
        /// saves it to the options file.
        /// </summary>
        WorkspaceOptions currentOptions;
        /// <summary>
        /// Workspace that SetResult notifies through OnConversionZoneChanged when a confirmed zone
        /// differs from the saved one.
        /// </summary>
        Workspace workspace;

		bool isAuthorized;
		bool autorizeEnabled;
		string authorizationMessage;
		/// <summary>
		/// Set once the theme setter applies a new theme, so SetResult knows to restore the saved
		/// theme when the dialog is not confirmed.
		/// </summary>
		bool isThemeChanged;
        ConversionService conversionService;
		ILicenseStorageManager licenseManager;
		string userName;

		ICommand cmdAuthorize;
		ICommand cmdRequestLicense;
		ICommand cmdProcessLicense;

		string selectedLanguage;
		string selectedTheme;
		string selectedZone;
		#endregion

		/// <summary>
		/// Raised from SetResult after a confirmed conversion zone change, once the conversion
		/// service and workspace have already been updated.
		/// </summary>
		public event EventHandler OnUomChanged;

		#region properties

		#region authorization

		public bool IsAuthorized
		{
			get => isAuthorized;
			set => SetProperty(ref isAuthorized, value);
		}

		public bool AutorizeEnabled
		{
			get => autorizeEnabled;
			set => SetProperty(ref autorizeEnabled, value);
		}

		public string AuthorizationMessage {
			get => authorizationMessage;
			set => SetProperty(ref authorizationMessage, value);
		}
		#endregion

		#region preferences

		public string[] AvailableLanguages => ApplicationOptions.AvailableLanguages.Keys.ToArray();

        /// <summary>
        /// Zone ids offered for selection; SelectedZone holds one of these ids and SetResult turns
        /// it back into a zone object through GetZone.
        /// </summary>
        public string[] AvailableZones => ConversionInfo.Default.Zones.Select(item => item.Id).ToArray();

		public bool IsThemeChanged {
			get => isThemeChanged;
			set => this.SetProperty (ref isThemeChanged, value);
		}

		public string SelectedLanguage {
			get => selectedLanguage;
			set => SetProperty (ref selectedLanguage, value);
		}

		public string SelectedTheme {
			get => selectedTheme;
			set {
				// SetProperty returns false for an unchanged value, so re-selecting the current
				// theme neither marks the theme as changed nor reapplies it.
				if (!SetProperty (ref selectedTheme, value))
					return;

				IsThemeChanged = true;
				// Applied immediately as a preview; the options keep the old theme until SetResult
				// runs with OK.
				PlatformService.ChangeTheme(SelectedTheme);
			}
		}

		public string SelectedZone
		{
			get => selectedZone;
			set => SetProperty(ref selectedZone, value);
		}

		public IList<string> Themes => ApplicationOptions.AvailableThemes;
		#endregion

        /// <summary>
        /// Resolved from IoC on first use and cached in the field afterwards, like the license
        /// manager below.
        /// </summary>
        public ConversionService ConversionService => conversionService ??
            (conversionService = IoC.Instance.Resolve<ConversionService>());

		/// <summary>
		/// Get the license manager object
		/// </summary>
		public ILicenseStorageManager LicenseManager => licenseManager ?? (licenseManager =
			IoC.Instance.Resolve<ILicenseStorageManager>());

        public string AssemblyName => IoC.Instance.Resolve<IPlatformService>().AssemblyName;

        /// <summary>
		/// Gets if this assembly use the secure feature mechanisms
		/// </summary>
		public bool LicenseIsEnabled => LicenseManager.Initialized && AssemblyName == LicenseManager.ProductName;

		/// <summary>
		/// Gets or sets the user Name
		/// </summary>
		public string UserName
		{
			get => userName;
			set
			{
				// CanRequestLicense is derived from UserName, so each real change must also
				// refresh that binding.
				if (SetProperty(ref userName, value))
					OnPropertyChanged(nameof(CanRequestLicense));
			}
		}

		/// <summary>
		/// Gets or sets the user Surname
		/// </summary>
		public string UserSurname { get; set; }

		/// <summary>
		/// Gets or sets the user Company
		/// </summary>
		public string UserCompany { get; set; }

		/// <summary>
		/// Gets or sets the user Email
		/// </summary>
		public string UserEmail { get; set; }

		/// <summary>
		/// Gets the license information
		/// </summary>
		public string LicenseInfo
		{
			get
			{
				// The end date of the license from GetLicense is shown only after AnyLicenseValid
				// reports a valid one; otherwise the unlicensed text is returned.
				if (LicenseManager.AnyLicenseValid())
				{
					License license = LicenseManager.GetLicense();
					return string.Format(CommissioningStrings.ProductLicensed_0, license.EndDate.ToShortDateString());
				}

				return string.Format(CommissioningStrings.ProductNotLicensed);
			}
		}
		#endregion

		public Panels ShowPanel { get; set; }

		/// <summary>
		/// Only the user name is required to request a license; surname, company and email may be
		/// empty.
		/// </summary>
		public bool CanRequestLicense => !string.IsNullOrEmpty(UserName);

		public ICommand CmdAuthorize => cmdAuthorize ?? (cmdAuthorize = 
			new DelegateCommand(Authorize));

		public ICommand CmdRequestLicense => cmdRequestLicense ?? (cmdRequestLicense = 
			new DelegateCommand(RequestLicense));

		public ICommand CmdProcessLicense => cmdProcessLicense ?? (cmdProcessLicense = 
			new DelegateCommand(ProcessLicense));

		#region ctor

		public SettingsViewModel(Workspace workspace)
		{
            this.workspace = workspace;
            
            currentOptions = IoC.Instance.Resolve<WorkspaceOptions>();

            //get the current culture and set the default language
            string culture = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
			// Picks the entry whose value equals the current UI culture text, e.g. a thread
			// culture printing as de-DE selects the key of the entry valued de-DE, and falls back
			// to the English key when none matches. The language comes from the culture, not from
			// the saved options, so SetResult saves it and asks for a restart whenever the two
			// differ.
			bool found = false;
			foreach (KeyValuePair<string, string> current in ApplicationOptions.AvailableLanguages)
			{
				if (current.Value == culture)
				{
					SelectedLanguage = current.Key;
					found = true;
					break;
				}
			}

			//if not found
			if (found == false)
				SelectedLanguage = "English";

			//the the call of the property, because for the current theme, the event is not connected
            selectedTheme = currentOptions.ThemeCurrent;
			// The field is written directly so the setter's live theme change and IsThemeChanged
			// flag are skipped for the initial value; the view is then notified by hand.
			OnPropertyChanged(nameof(SelectedTheme));

            // Goes through the setter, which only raises change notification here.
            SelectedZone = currentOptions.ConversionZone;
			AutorizeEnabled = true;
			// Leaves the authorization panel in the not-authorized state with its message set.
			UpdateAuthorization();
		}
		#endregion

		#region protected methods

		/// <summary>
		/// Save the result in the options
		/// </summary>
		/// <param name="result"></param>
		protected override void SetResult(DialogResult result)
        {
            // Set only when a confirmed language change is saved, and checked after base.SetResult
            // so the restart question comes after the dialog result is recorded.
            bool restartApp = false;

            //save only the properties that can be changed
            if (result == DialogResult.OK)
            {
                // restart if language changed
                if (currentOptions.SelectedLanguage != selectedLanguage)
                {
                    currentOptions.SelectedLanguage = SelectedLanguage;
                    restartApp = true;
                }

                // Saved on every OK, since the theme has already been applied live.
                currentOptions.ThemeCurrent = SelectedTheme;
                if (currentOptions.ConversionZone != SelectedZone)
                {
                    currentOptions.ConversionZone = SelectedZone;
                    // The zone id is resolved to a zone object for the conversion service before
                    // the workspace and OnUomChanged listeners are told, so both see the new zone.
                    ConversionService.ConversionZone = ConversionInfo.Default.GetZone(SelectedZone);
                    workspace.OnConversionZoneChanged();
                    OnUomChanged?.Invoke(this, EventArgs.Empty);
                }

                // Every change above is persisted in a single save to the options file.
                currentOptions.Save(CommissioningConstants.OptionsFilePath);
            }
            else if (IsThemeChanged)
            {
			    // Any result other than OK undoes a previewed theme by reapplying the one still
			    // stored in the options.
			    PlatformService.ChangeTheme(currentOptions.ThemeCurrent);
            }

            base.SetResult(result);

            if (!restartApp)
                return;

            if (DialogService.ShowMessage(new DialogMessageSettings(
                string.Format(ComponentsStrings.ChangesAppliedNextRestart, PathUtils.Combine(new[] { IoC.Instance.Resolve<IPlatformService>().AssemblyName })) + Environment.NewLine +
                ComponentsStrings.RestartProgramQ, ComponentsStrings.PleaseRestart,
                DialogMessageType.Question, DialogButton.YesNo)) == DialogResult.Yes)
            {
                // A Yes answer asks for an application restart through the messenger; No keeps the
                // saved language for the next start.
                Messenger.Instance.Send(new WorkspaceMessage(WorkspaceAction.RestartApplication));
            }
		}

		#endregion

		#region private methods

		/// <summary>
		/// Do all connections necessaries to Authorize the user
		/// </summary>
		void Authorize()
		{
			// Disables the button until the queued action re-enables it; both branches end in
			// UpdateAuthorization, so the resulting state is not authorized either way.
			AutorizeEnabled = false;
			if (IsAuthorized)
			{
				AuthorizationMessage = CommissioningStrings.SettingsDeAuthorizing;
				TaskUtils.DoAction(() => {
					AutorizeEnabled = true;
					UpdateAuthorization();
				}, "Authorize");
			}
			else
			{
				AuthorizationMessage = CommissioningStrings.SettingsAuthorizing;
				TaskUtils.DoAction(() => {
					TaskUtils.Delay(200); AutorizeEnabled = true;
					UpdateAuthorization();
				}, "Authorization");
			}
		}

		/// <summary>
		/// Update the UI by the connected flags
		/// </summary>
		void UpdateAuthorization()
		{
			// Resets to not authorized with its message, whatever the state was before.
			AuthorizationMessage = CommissioningStrings.SettingsNotAuthorized;
			IsAuthorized = false;
		}

		/// <summary>
		/// Export the license to generate the license request file
		/// </summary>
		void RequestLicense()
		{
			// The folder chosen here is passed straight to the request generator and shown in the
			// confirmation message.
			var path = DialogService.BrowseFolder(IoC.Instance.Resolve<IPlatformService>().DocumentsDirectory);

			LicenseUser user = new LicenseUser(UserName, UserSurname)
			{
				Company = UserCompany,
				Email = UserEmail
			};

			LicenseManager.GenerateLicenseRequestDescriptor(user, path);

			DialogService.ShowMessage(new DialogMessageSettings(string.Format(CommissioningStrings.LicReqFileCreated_0, path),
				DialogMessageType.Information, DialogButton.OK));
		}

		/// <summary>
		/// This routine allow to process a license pack
		/// </summary>
		void ProcessLicense()
		{
			// Single selection of a .lic file starting in the documents directory; a cancelled
			// dialog gives null or an empty array and ends the method.
			string[] fileNames = DialogService.BrowseFile(new DialogFileSettings(CommissioningStrings.LicSelectLicPack, string.Empty,
            ".lic", CommissioningStrings.LicPack, IoC.Instance.Resolve<IPlatformService>().DocumentsDirectory,
				multiselect: false));

			if (fileNames == null || fileNames.Length == 0)
				return;

			string file = fileNames[0];
			LicenseManager.ProcessLicensePackage(file);
			// LicenseInfo is computed on each read, so the binding is told to re-read it after the
			// pack is processed.
			OnPropertyChanged(nameof(LicenseInfo));
		}

		#endregion
	}
}
