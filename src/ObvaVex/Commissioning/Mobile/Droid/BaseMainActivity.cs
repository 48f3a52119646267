/*
 * Hosts the Android side of the Xamarin.Forms app. OnCreate sets path constants, fills the IoC
 * container through InitIoC and its virtual hooks, picks an optional start view model from the
 * launching intent, loads the Forms application supplied by a subclass, and then wires NFC state,
 * network callbacks and three scheduled jobs. The NFC manager resolved there is shared with
 * OnResume, OnPause and the NFCAvailable and NFCUnavailable callbacks, which toggle its pause flag
 * and reader mode. OnBackPressed reads the Forms navigation stacks to choose between popping a
 * page, showing the home or logout view, or exiting after a second press within two seconds.
 * OnDestroy cancels BLE connections before it ends the process.
 */
using Android.App;
using Android.Views;
using ObvaVex.Mobile.Activities;
using ObvaVex.Commissioning.Mobile.Droid.Receivers;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App.Job;
using ObvaVex.Commissioning.Mobile.Droid.Services;
using ObvaVex.Commissioning.Mobile.Droid.Helpers;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.UI;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.Droid.NFC;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Components.Services;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using System.IO;
using Android.OS;
using ObvaVex.Mobile.Utils;
using System.Threading;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Mobile.Services.Contracts;
using Android.Content.PM;
using Android.Graphics;
using Android.Content;
using Android.Net;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Mobile.UI.Views;
using ObvaVex.Commissioning.Mobile.UI.Services;
using ObvaVex.Services;
using ObvaVex.Mobile.Contracts;
using ObvaVex.Commissioning.Mobile.ViewModels;
using Environment = System.Environment;
using ObvaVex.Communication;
using System.Threading.Tasks;
using System.Reflection;
using System.Reactive.Linq;
using ObvaVex.Utils;

[assembly: UsesFeature("android.hardware.nfc", Required = false)]

namespace ObvaVex.Commissioning.Mobile.Droid
{
    /// <summary>
    /// Base activity that a subclass completes: it must supply the constants and the App instance,
    /// and it may extend IoC setup, loaded assemblies and the list of views that block the back
    /// button through the virtual members.
    /// </summary>
    public class BaseMainActivity : IntentsLauncherFormsAppCompatActivity, INFCStateReceiverListener
    {
        /// <summary>
        /// Intent extra key that names the view model to show first; OnCreate and OnNewIntent act
        /// only when its value equals nameof(PacketsManagerViewModel) and ignore any other value.
        /// </summary>
        public const string ROOT_PAGE_KEY = "com.pribero.rootpage";
        /// <summary>
        /// OnNewIntent reads ROOT_PAGE_KEY only when the intent carries this action; any other new
        /// intent goes straight to the base handler.
        /// </summary>
        public const string ACTION_SHOW_PAGE = "ShowPageAction";
        /// <summary>
        /// Window in milliseconds within which a second back press on the same page exits the app.
        /// </summary>
        private const int TIME_DELAY = 2000;

        /// <summary>
        /// Stays null until OnCreate resolves it, so the lifecycle handlers check it before use.
        /// </summary>
        private BaseNFCManager nfcManager;
        /// <summary>
        /// Set while the exit sequence in OnBackPressed is running, so later presses neither start
        /// it again nor show the toast; it is cleared on the UI thread just before the process is
        /// killed.
        /// </summary>
        private bool exiting = false;
        /// <summary>
        /// Hash of the page on which back was last pressed, compared with the current page hash to
        /// detect a repeated press; it starts at 0, and -1 is recorded when no navigation page was
        /// found.
        /// </summary>
        private int pageHashPreviouslyBackPressed;
        private DateTime lastTimeBackPressed;

        /// <summary>
        /// The virtual constant hook runs from the base constructor, so an override runs before any
        /// subclass constructor body and must not depend on fields that body sets; the base version
        /// throws.
        /// </summary>
        public BaseMainActivity()
        {
            SetCustomApplicationConstants();
        }

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            App.RegisterBaseUnhandledExceptionManager();
            base.OnCreate(bundle);

            // File housekeeping runs on a thread-pool task so startup is not blocked by disk
            // access; OnCreate does not await it or observe its exceptions.
            Task.Run(() =>
            {
                DeleteNavigationHistory();
                CreateLogInfoFile();
            });

            ObvaVex.Commissioning.DataModels.WorkspacePathsProvider.AppName = ApplicationConstants.AppName;

            // App data lives under the app's external files directory, and serial communication
            // logs go to its CommunicationLogs subfolder.
            CommissioningConstants.ApplicationDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            CommissioningConstants.ApplicationDataDir = ObvaVex.Utils.PathUtils.Combine(GetExternalFilesDir(null).AbsolutePath);
            ObvaVex.Communication.Constants.PathLogSerial = ObvaVex.Utils.PathUtils.Combine(CommissioningConstants.ApplicationDataDir, "CommunicationLogs");

            // With AdjustResize the window shrinks when the soft keyboard opens, which keeps
            // focused inputs visible.
            this.Window.SetSoftInputMode(SoftInput.AdjustResize);

            //Force remove translucent status bar [Translucent -> StatusBarColor]
            this.Window.DecorView.SystemUiVisibility = 0;

            // These layouts have to be assigned before Forms.Init and LoadApplication for the
            // activity to use them.
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.TabLayout;

            // Experimental flags must be set before Forms.Init runs.
            Xamarin.Forms.Forms.SetFlags(new[] { "RadioButton_Experimental", "Expander_Experimental" });
            Xamarin.Forms.Forms.Init(this, bundle);
            Lottie.Forms.Droid.AnimationViewRenderer.Init();
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, bundle);

            // These BLE plugin options are applied only when the app is built with BLE support.
            if (ApplicationConstants.BleSupport)
            {
                Plugin.BluetoothLE.CrossBleAdapter.AndroidConfiguration.RefreshServices = true;
                Plugin.BluetoothLE.CrossBleAdapter.AndroidConfiguration.UseInternalSyncQueue = true;
            }

            if (Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet)
            {
                RequestedOrientation = ScreenOrientation.User;
            }

            // The container must be filled before anything below resolves services, including the
            // network listener, the start view model and the NFC manager.
            InitIoC();

            ObvaVex.Utils.PathUtils.UnixPath = true;
            // Network callbacks are registered off the UI thread. The listener is the platform
            // service cast to DroidPlatformService, and that cast depends on InitIoC registering
            // that type for IPlatformService.
            Task.Run(() =>
            {
                NetworkStateReceiver networkStateReceiver = new NetworkStateReceiver(this);
                networkStateReceiver.AddListener((DroidPlatformService)ObvaVex.IoC.Instance.Resolve<IPlatformService>());
                ((ConnectivityManager)GetSystemService(Android.Content.Context.ConnectivityService)).RegisterNetworkCallback(new NetworkRequest.Builder().Build(), networkStateReceiver);
            });

            NFCStateReceiver nFCStateReceiver;

            JobInfo.Builder builder;

            try
            {
                // Intent is null-checked, and any exception in this block is caught, so a bad
                // extra leaves the default start page in place.
                string rootPage = Intent?.GetStringExtra(ROOT_PAGE_KEY);
                switch (rootPage)
                {
                    case nameof(PacketsManagerViewModel):
                        // Setting App.InitialViewModel here, before LoadApplication, makes the app
                        // start on the packets manager as a top-level page rather than a child
                        // page.
                        App.InitialViewModel = ObvaVex.IoC.Instance
                            .Resolve<Mobile.UI.ViewModels.PacketsManagerViewModel>();

                        App.InitialViewModel.ShowInChildPage = false;
                        break;
                    default:
                        break;
                }
            }
            catch
            {
            }

            // Popup support is initialized before LoadApplication builds the first page.
            Rg.Plugins.Popup.Popup.Init(this, bundle);

            // The subclass provides the App; the base implementation throws.
            LoadApplication(GetCustomApplicationInstance());


            // Centers the logo horizontally in the toolbar after each layout pass. For a 1080 px
            // toolbar and a 200 px logo, x = 540 - 100 = 440. Nothing happens while either view is
            // missing.
            FindViewById(Android.Resource.Id.Content).RootView.LayoutChange += (s, e) =>
            {
                Android.Views.View toolbar = FindViewById(Resource.Id.toolbar);
                Android.Views.View logo = FindViewById(Resource.Id.logo);

                if (toolbar != null && logo != null)
                {
                    int barMiddle = toolbar.Width / 2;
                    int logoMiddle = logo.Width / 2;

                    int logoX = barMiddle - logoMiddle;

                    logo.SetX(logoX);
                }
            };

#pragma warning disable 612, 618

            // Resolves the manager that InitIoC registers as DroidNFCManager and gives it the
            // SToneNFC source. The receiver then reports adapter on and off changes to
            // NFCAvailable and NFCUnavailable on this activity.
            nfcManager = ObvaVex.IoC.Instance.Resolve<BaseNFCManager>();
            nfcManager.SetNfcSource(ObvaVex.IoC.Instance.Resolve<SToneNFC>());
            nFCStateReceiver = new NFCStateReceiver();
            nFCStateReceiver.AddListener(this);
            RegisterReceiver(nFCStateReceiver, new Android.Content.IntentFilter(Android.Nfc.NfcAdapter.ActionAdapterStateChanged));

            builder = null;

            // Job 1 runs once, no sooner than 1 s and no later than 5 s, retries with exponential
            // backoff starting at 5 s, and is persisted across reboots. Job 2 below uses the same
            // settings.
            builder = JobSchedulerHelper.CreateJobBuilderUsingJobId<UploadDeviceSystemErrorsService>(this, 1)
                .SetBackoffCriteria(5000, BackoffPolicy.Exponential)
                .SetMinimumLatency(1000)
                .SetOverrideDeadline(5000)
                .SetPersisted(true);

            ((JobScheduler)GetSystemService(Android.Content.Context.JobSchedulerService))
                .Schedule(builder.Build());

            builder = JobSchedulerHelper.CreateJobBuilderUsingJobId<UploadCrashLogsService>(this, 2)
                .SetBackoffCriteria(5000, BackoffPolicy.Exponential)
                .SetMinimumLatency(1000)
                .SetOverrideDeadline(5000)
                .SetPersisted(true);

            ((JobScheduler)GetSystemService(Android.Content.Context.JobSchedulerService))
                .Schedule(builder.Build());

            // Job 3 is periodic every 900000 ms, which is 15 minutes, with the same backoff and
            // persistence.
            builder = JobSchedulerHelper.CreateJobBuilderUsingJobId<ContentManagerNotifyUpdateService>(this, 3)
                .SetBackoffCriteria(5000, BackoffPolicy.Exponential)
                .SetPeriodic(900000)
                .SetPersisted(true);

            ((JobScheduler)GetSystemService(Android.Content.Context.JobSchedulerService))
                .Schedule(builder.Build());

            // The status bar color comes from the StatusBarBackgroundColor Forms resource, so this
            // must follow LoadApplication, once Application.Current exists; a missing key or a
            // value that is not a Color throws here.
            Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["StatusBarBackgroundColor"]).ToAndroid());

#pragma warning restore 612, 618
        }

        /// <summary>
        /// Mirrors OnPause: the NFC manager is unpaused only after the base resume has run, and it
        /// is paused before the base pause runs.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Tags are handled while the app is in front
            if (nfcManager != null)
                nfcManager.IsPaused = false;
        }

        protected override void OnPause()
        {
            if (nfcManager != null)
                nfcManager.IsPaused = true;
            base.OnPause();
        }

        /// <summary>
        /// Handles intents delivered to the running activity. The app is already loaded here, so
        /// the packets manager view model is shown directly with Appear instead of through
        /// App.InitialViewModel.
        /// </summary>
        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            string rootPage;

            if (intent?.Action == ACTION_SHOW_PAGE)
            {
                rootPage = intent.GetStringExtra(BaseMainActivity.ROOT_PAGE_KEY);
                switch (rootPage)
                {
                    case nameof(PacketsManagerViewModel):
                        PacketsManagerViewModel packetsManagerViewModel = ObvaVex.IoC.Instance
                            .Resolve<PacketsManagerViewModel>();

                        packetsManagerViewModel.ShowInChildPage = false;
                        packetsManagerViewModel.Appear();
                        break;
                    default:
                        break;
                }
            }

            base.OnNewIntent(intent);
        }

        /// <summary>
        /// Blocks until every connected BLE device has been asked to cancel its connection, then
        /// kills the process whether or not that worked.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                if (ApplicationConstants.BleSupport)
                {
                    // count starts at 1 as a guard held by this thread, so the handle cannot be
                    // set while devices are still being queued. With two devices it goes 1, 2, 3
                    // while queuing, each finished cancel decrements it, and whichever decrement
                    // reaches 0, from a cancel or from the guard release below, sets the handle.
                    int count = 1;

                    // Created signaled, so with no connected devices WaitOne returns at once; each
                    // device resets it.
                    ManualResetEvent waitHandle = new ManualResetEvent(true);

                    // GetResult blocks the calling thread until the connected-device list is
                    // available.
                    Plugin.BluetoothLE.CrossBleAdapter.Current.GetConnectedDevices()
                        .GetAwaiter()
                        .GetResult()
                        .ForEach(d =>
                        {
                            Interlocked.Increment(ref count);
                            waitHandle.Reset();
                            ObvaVex.Utils.TaskUtils.DoAction(() =>
                            {
                                try
                                {
                                    d.CancelConnection();
                                }
                                finally
                                {
                                    if (Interlocked.Decrement(ref count) <= 0)
                                    {
                                        waitHandle.Set();
                                    }
                                }
                            }, "OnDestroy");
                        });

                    // Releases the guard; if every cancel has already finished, this is the
                    // decrement that reaches 0.
                    if (Interlocked.Decrement(ref count) <= 0)
                    {
                        waitHandle.Set();
                    }

                    waitHandle.WaitOne();
                }
            }
            finally
            {
                // Sits in finally, so the process ends even if listing or cancelling devices
                // throws.
                Process.KillProcess(Process.MyPid());
            }
        }

        /// <summary>
        /// Forwards the result to the Permissions plugin first so its pending requests complete,
        /// then passes it to the base activity.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Called by NFCStateReceiver when the adapter turns on. Only a DroidNFCManager is
        /// re-initialized; a null or other manager is ignored.
        /// </summary>
        public void NFCAvailable()
        {
            DroidNFCManager droidNFCManager = this.nfcManager as DroidNFCManager;

            if (droidNFCManager != null)
            {
                droidNFCManager.Initialize(false);
            }
        }
        /// <summary>
        /// Called when the adapter turns off; reader mode is disabled only on a DroidNFCManager.
        /// </summary>
        public void NFCUnavailable()
        {
            DroidNFCManager droidNFCManager = this.nfcManager as DroidNFCManager;

            //avoid force close
            if (droidNFCManager != null)
            {
                droidNFCManager.DisableNFCReaderMode();
            }
        }

        /// <summary>
        /// Reset comes first. The virtual hooks then add assemblies and subclass services,
        /// App.InitIoC adds the shared registrations, and the Android implementations come last.
        /// OnCreate later resolves the NFC manager and the platform service from these
        /// registrations.
        /// </summary>
        private void InitIoC()
        {
            ObvaVex.IoC.Reset();

            LoadCustomAssemblies();
            RegisterCustomServices();

            ObvaVex.Commissioning.Mobile.UI.App.InitIoC();

            ObvaVex.IoC.Instance.Register<IDispatcherService, ObvaVex.Mobile.Services.DroidDispatcherService>(true);
            ObvaVex.IoC.Instance.Register<BaseNFCManager, DroidNFCManager>(true);
            ObvaVex.IoC.Instance.Register<IWifiService, DroidWifiService>(true);
            ObvaVex.IoC.Instance.Register<IResourceStreamer, DroidResourceStreamer>(true);
            ObvaVex.IoC.Instance.Register<IDialogService, DroidDialogService>(true);
            ObvaVex.IoC.Instance.Register<SToneNFC>();
            ObvaVex.IoC.Instance.Register<IPdfOpener, DroidPdfOpener>(true);
            ObvaVex.IoC.Instance.Register<LanguageService, DroidLanguageService>();
            ObvaVex.IoC.Instance.Register<IMailSender, DroidMailSender>();
            ObvaVex.IoC.Instance.Register<IPlatformService, DroidPlatformService>(true);
            ObvaVex.IoC.Instance.Register<INotificationsUtility, NotificationsUtility>(true);
            ObvaVex.IoC.Instance.Register<ObvaVex.Commissioning.Contracts.IStoreService, DroidStoreService>();
            ObvaVex.IoC.Instance.Register<ObvaVex.Services.IGeolocationService, ObvaVex.Commissioning.Mobile.Services.MobileGeolocationService>(true);
            ObvaVex.IoC.Instance.Register<ObvaVex.Commissioning.Mobile.Services.Contracts.IBluetoothService, DroidBluetoothService>(true);
            ObvaVex.IoC.Instance.Register<IUpdateService, DroidUpdateService>(true);
            ObvaVex.IoC.Instance.Register<IContextMenuService, DroidContextMenuService>(true);
            ObvaVex.IoC.Instance.Register<IIdiomService, DefaultIdiomService>();
            ObvaVex.IoC.Instance.Register<ICloseApplication, DroidCloseApplicationService>();
            ObvaVex.IoC.Instance.Register<IWebViewInfo, ObvaVex.Mobile.Services.DroidWebViewInfo>();
            ObvaVex.IoC.Instance.Register<ITextToSpeechService, DroidTextToSpeechService>();
            ObvaVex.IoC.Instance.Register<INotificationService, DroidNotificationService>();
            ObvaVex.IoC.Instance.Register<IBaseUrl, DroidBaseUrl>();
            ObvaVex.IoC.Instance.Register<ObvaVex.Services.DefaultFileUtilsService, ObvaVex.Mobile.Services.DroidFileUtilsService>();
        }

        /// <summary>
        /// Runs on the startup task and deletes any navigation history file left from an earlier
        /// run.
        /// </summary>
        private void DeleteNavigationHistory()
        {
            string filePath = ObvaVex.Utils.PathUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "NavigationLogs", "nav-history.txt");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Rewrites logInfos.nfo with device and app details and keeps the device GUID the same
        /// across launches.
        /// </summary>
        private void CreateLogInfoFile()
        {
            string directoryPath = ObvaVex.Utils.PathUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "LogInfos");
            string filePath = ObvaVex.Utils.PathUtils.Combine(directoryPath, "logInfos.nfo") ?? "";

            Directory.CreateDirectory(directoryPath);

            List<string> newContent = new List<string>();

            string deviceId = "";

            if (File.Exists(filePath))
            {
                // Only the first line is read. DeviceGuid:abc splits into two parts and yields
                // abc. A missing file, an empty file, or a line with another number of colons
                // leaves the id empty, so a new GUID is generated.
                string[] lines = File.ReadLines(filePath).FirstOrDefault()?.Split(':');
                deviceId = lines?.Length == 2 ? lines[1] : null;
            }

            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = Guid.NewGuid().ToString();
            }

            // The GUID line must stay first and hold a single colon, because the read above
            // depends on that layout.
            newContent.AddRange(new List<string>
            {
                $"DeviceGuid:{deviceId}",
                $"{ApplicationConstants.AppName}Version:{DroidAppVersion.GetVersion()}",
                $"{ApplicationConstants.AppName}Build:{DroidAppVersion.GetBuild()}",
                $"DeviceProduct:{Android.OS.Build.Product},",
                $"DeviceModel:{Android.OS.Build.Model},",
                $"DeviceId:{Android.OS.Build.Id},",
                $"Platform:Android,",
                $"OS_SDK_INT:{Build.VERSION.SdkInt.ToString()},",
                $"OSVersion:{Android.OS.Build.VERSION.Release},",
            });

            File.WriteAllLines(filePath, newContent);
        }

        /// <summary>
        /// Required override; it runs from the constructor, before OnCreate.
        /// </summary>
        protected virtual void SetCustomApplicationConstants()
        {
            throw new NotImplementedException(nameof(SetCustomApplicationConstants) + " method not implemented on custom build entry point!");
        }

        protected virtual App GetCustomApplicationInstance()
        {
            throw new NotImplementedException(nameof(GetCustomApplicationInstance) + " method not implemented on custom build entry point!");
        }

        /// <summary>
        /// Back presses are ignored when the main page, the top modal page or the top navigation
        /// page is one of these views; a null type returns false.
        /// </summary>
        protected virtual bool IsViewNotLeavable(Type viewType)
        {
            return viewType == typeof(DisclaimerView) || viewType == typeof(ForceAppUpdateView);
        }

        /// <summary>
        /// Adds assemblies to the container before App.InitIoC runs. An override that skips base
        /// drops these three.
        /// </summary>
        protected virtual void LoadCustomAssemblies()
        {
#pragma warning disable 169, 168
            ObvaVex.IoC.Instance.AddCustomAssembly(typeof(ObvaVex.Mobile.Views.BaseClasses.FakeNavigableView<ObvaVex.Components.ViewModels.BaseViewModel>).Assembly);
            ObvaVex.IoC.Instance.AddCustomAssembly(typeof(ObvaVex.Commissioning.Mobile.UI.App).Assembly);
            ObvaVex.IoC.Instance.AddCustomAssembly(typeof(BaseMainActivity).Assembly);
        }

        /// <summary>
        /// Registers MainMasterDetailPage as the navigator. Subclasses override this to change the
        /// navigator or to add services before the shared registrations.
        /// </summary>
        protected virtual void RegisterCustomServices()
        {
            ObvaVex.IoC.Instance.Register<ObvaVex.Commissioning.Mobile.UI.IMobileNavigator, MainMasterDetailPage>(true);
        }

        public override void OnBackPressed()
        {
            // Nothing happens while any popup is open.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack?.Count > 0)
            {
                return;
            }

            bool isRootPage = false;
            bool hasModalPages = false;
            int pageHash = -1;
            Type currentContentViewModelType = null;
            Type currentPageType = null;
            Page mainPage = Xamarin.Forms.Application.Current.MainPage;
            INavigation navigation = mainPage.Navigation;
            MasterDetailPage masterDetailPage = mainPage as MasterDetailPage;

            if (IsViewNotLeavable(mainPage.GetType()))
            {
                return;
            }

            // An open master drawer is closed instead of navigating. The press time is updated,
            // but the page hash is left as it was.
            if (masterDetailPage != null && masterDetailPage.IsPresented)
            {
                masterDetailPage.IsPresented = false;
                lastTimeBackPressed = DateTime.Now;
                return;
            }

            // With a master-detail page, the stacks of its detail page are inspected instead of
            // those of the main page.
            if (masterDetailPage != null)
            {
                navigation = masterDetailPage.Detail.Navigation;
            }

            if (navigation != null)
            {
                // The top modal page is checked first and then the top navigation page, so an
                // unleavable view on either one blocks the press.
                if (navigation.ModalStack.Count > 0)
                {
                    currentPageType = navigation.ModalStack.Last().GetType();
                }

                if (IsViewNotLeavable(currentPageType))
                {
                    return;
                }

                if (navigation.NavigationStack.Count > 0)
                {
                    Page currentPage = navigation.NavigationStack.Last();
                    currentPageType = currentPage.GetType();
                    currentContentViewModelType = currentPage.BindingContext.GetType();
                    // pageHash identifies this page instance for the double-press check.
                    pageHash = currentPage.GetHashCode();
                }

                if (IsViewNotLeavable(currentPageType))
                {
                    return;
                }

                if (navigation.NavigationStack.Count == 1)
                {
                    isRootPage = true;
                }

                if (navigation.ModalStack.Count > 0)
                {
                    hasModalPages = true;
                }
            }

            Type homeViewModelType = MasterPageViewModel.GetHomeViewModelType();

            // When modal pages are present, the base handler runs. Otherwise a non-root page goes
            // back when its view model is not the home type, or when the home view model type is
            // bound to more than one page in the stack.
            bool goBack = hasModalPages;

            if (!isRootPage)
            {
                if (currentContentViewModelType != homeViewModelType)
                {
                    goBack = true;
                }
                else if (navigation != null
                    && navigation.NavigationStack?.Count(page => page.BindingContext.GetType() == currentContentViewModelType) > 1)
                {
                    goBack = true;
                }
            }

            if (goBack)
            {
                base.OnBackPressed();
            }
            else if (currentContentViewModelType != MasterPageViewModel.GetHomeViewModelType())
            {
                ObvaVex.Utils.TaskUtils.DoAction(() =>
                {
                    MasterPageViewModel.HomeViewModelFactory()?.Appear();
                }, "OnBackPressed");
            }
            else if ((ObvaVex.IoC.Instance.Resolve<ObvaVex.Commissioning.ViewModels.WorkspaceDesignerViewModel>() as MobileWorkspace)?.DataLoaded ?? false)
            {
                ObvaVex.IoC.Instance.Resolve<LogoutViewModel>()?.Appear();
            }
            else if (pageHash == pageHashPreviouslyBackPressed && lastTimeBackPressed.AddMilliseconds(TIME_DELAY) > DateTime.Now && !exiting)
            {
                exiting = true;
                // The channel is disconnected inside TaskUtils.DoAction, and then the dispatcher
                // finishes the task and kills the process on the UI thread.
                ObvaVex.Utils.TaskUtils.DoAction(() =>
                {
                    ((MobileWorkspace)ObvaVex.IoC.Instance.Resolve<ObvaVex.Commissioning.ViewModels.WorkspaceDesignerViewModel>()).Channel?.Disconnect();
                    ObvaVex.IoC.Instance.Resolve<IDispatcherService>()
                        .ExecuteOnUiThread(() =>
                        {
                            exiting = false;
                            this.FinishAndRemoveTask();
                            Process.KillProcess(Process.MyPid());
                        });
                }, "OnBackPressed");
            }
            else if (!exiting)
            {
                Android.Widget.Toast.MakeText(
                    BaseContext,
                    ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings.PressAgainToExit,
                    Android.Widget.ToastLength.Short).Show();
            }

            // Recorded on every press that gets this far, including presses that went back or
            // showed another view, so the double-press window starts at the latest press.
            lastTimeBackPressed = DateTime.Now;
            pageHashPreviouslyBackPressed = pageHash;
        }
    }
}
