/*
 * The app: registers the shared services the jobs resolve, sets the brand's resources and opens the landing page
 * (the disclaimer until the EULA is accepted, then the master-detail page with the initial or the home view model).
 */
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.UI.Services;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Components.Services;
using ObvaVex.Mobile.Helpers;
using System;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI
{
    public partial class App : Application
    {
        public const string ACCENT_COLOR_HEX = "#0A6EB4";
        public const string BACKGROUND_COLOR_HEX = "#FFFFFF";
        public const string BTN_DISABLED_COLOR_HEX = "#B0B3BC";
        public const string SECONDARY_COLOR_HEX = "#D8DBE7";

        /// <summary>
        /// The view model the app opens first instead of the home one (set by the platform before the app starts)
        /// </summary>
        public static BaseMobileNavigableViewModel InitialViewModel { get; set; }

        public App()
        {
            // The app speaks the phone's language when it supports it
            LanguageService.SetLanguage(IoC.Instance.Resolve<LanguageService>().GetSystemLanguage());
            InitializeComponent();
            CustomInitializations();
            OpenLandingPage();
        }

        /// <summary>
        /// Registers the shared services; the platform registers its own after
        /// </summary>
        public static void InitIoC()
        {
            IoC.Instance.Register<WorkspaceDesignerViewModel, MobileWorkspace>(true);
            IoC.Instance.Register<IRegistryService, MobileSettingsService>(true);
            IoC.Instance.Register<ILogsDbService, LogsDatabase>(true);
            IoC.Instance.Register<ILoadingService, DefaultLoadingService>(true);
            IoC.Instance.Register<IPopupService, PopupService>(true);
            IoC.Instance.Register<AtviseManager>(true);
            IoC.Instance.Register<LocalServersManager>(true);
            IoC.Instance.Register<MultistateService>(true);
            IoC.Instance.Register<ConversionService>(true);
            IoC.Instance.Register<CommunicationStatusService>(true);
        }

        /// <summary>
        /// Hands the crashes to the crash log writer
        /// </summary>
        public static void RegisterBaseUnhandledExceptionManager()
        {
            AppDomain.CurrentDomain.UnhandledException += LogFileGenerator.CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// The brand sets its resources here
        /// </summary>
        protected virtual void CustomInitializations()
        {
        }

        protected virtual void OpenLandingPage()
        {
            IoC.Instance.Resolve<IRegistryService>().TryGetValue("EulaVersion", out int eulaVersion, 0);
            if (eulaVersion < 1)
            {
                MainPage = new DisclaimerView { BindingContext = IoC.Instance.Resolve<DisclaimerViewModel>() };
                return;
            }

            MainPage = (Page)IoC.Instance.Resolve<IMobileNavigator>();
            (InitialViewModel ?? MasterPageViewModel.HomeViewModelFactory()).Appear();
        }
    }
}
