/*
 * Lets the user pick a remote plant and device from the Welsalia web API and then opens a
 * workspace built from that device's main model and its metrics. Init reads the stored
 * credentials, then UpdateOptions fetches plants and fills Options with a plant row and a device
 * row. Each row's callback opens a selection dialog and fetches the next level: devices, then the
 * main model, then the metrics. The Connect command either logs out or runs DoConnect, which turns
 * the metrics into parameters and language tables and loads the workspace. The selection fields
 * and the Devices map are shared by every path, and each Update method returns null on success or
 * a message to show.
 */
using ObvaVex.Commissioning.Mobile;
using ObvaVex.Commissioning.Mobile.Welsalia;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// The bound properties IsListLoaded, ButtonText and IsContentAvailable are written through
    /// SetProperty from the base class, not by assigning their fields directly.
    /// </summary>
    public class RemotePlantsViewModel : NotificableEntity
    {
        /* Constants */
        private const string TENANT_KEY = "tenant";
        private const string USER_KEY = "user";
        private const string PASSWORD_KEY = "password";
        /// <summary>
        /// These values are the Key of the plant row and the device row in Options, and the select
        /// handlers find the rows by them, so both rows must be created with these exact keys.
        /// </summary>
        private const string PLANT_KEY = "plant";
        private const string DEVICE_KEY = "device";

        /* Services */
        private readonly IRegistryService RegistryService = IoC.Instance.Resolve<IRegistryService>();

        /* Login form variables */
        private string token;
        private string tenant;
        private string username;
        private string password;

        /* Variable to save currently selected workspace properties */
        private MobileWorkspace mobileWorkspace = null;

        /* Services */
        public MobileWorkspace MobileWorkspace => mobileWorkspace ?? (mobileWorkspace = (MobileWorkspace)IoC.Instance.Resolve<WorkspaceDesignerViewModel>());
        /// <summary>
        /// Each service is resolved on first access and kept in its backing field declared further
        /// down.
        /// </summary>
        public IDialogService DialogService => dialogService ?? (dialogService = IoC.Instance.Resolve<IDialogService>());
        public IDispatcherService DispatcherService => dispatcherService ?? (dispatcherService = IoC.Instance.Resolve<IDispatcherService>());
        public ILoadingService LoadingService => loadingService ?? (loadingService = IoC.Instance.Resolve<ILoadingService>());

        /* Opened Welsalia vars */
        public static string PlantName { get; set; }
        public static string RemoteDeviceName { get; set; }
        /// <summary>
        /// Set by ChangeButtonState, and only in changing mode. ExecuteConnect reads it to choose
        /// between logging out and connecting.
        /// </summary>
        private bool isLogout { get; set; }

        /* Variables */
        private IDialogService dialogService;
        private IDispatcherService dispatcherService;
        private ILoadingService loadingService;
        private bool isListLoaded;
        private IList<OptionAdapter> options;
        private bool isContentAvailable;
        private string buttonText = string.Empty;
        /// <summary>
        /// Copied from Init. When true, UpdateOptions restores the opened plant and device instead
        /// of auto-selecting, and ChangeButtonState may offer Logout.
        /// </summary>
        private bool isChanging { get; set; }

        /* Lists */
        public bool IsListLoaded
        {
            get { return isListLoaded; }
            set { SetProperty(ref isListLoaded, value); }
        }

        public string ButtonText
        {
            get => buttonText;
            set => SetProperty(ref buttonText, value);
        }

        /* Selected options */
        private Plant SelectedPlant { get; set; }

        /* Retrieve data from Welsalia API variables */
        private Dictionary<Plant, List<Device>> Devices { get; } = new Dictionary<Plant, List<Device>>();
        private Device SelectedRemoteDevice { get; set; }
        /// <summary>
        /// Filled by UpdateModels and UpdateMetrics respectively. DoConnect reads both without
        /// checking them, so they must be fetched for the selected device before it runs.
        /// </summary>
        private Model SelectedModel { get; set; }
        private List<Metric> SelectedMetrics { get; set; }

        /* Options */
        public IList<OptionAdapter> Options => options ?? (options = new ObservableCollection<OptionAdapter>());

        /* Init */
        public bool IsContentAvailable
        {
            get { return isContentAvailable; }
            set { SetProperty(ref isContentAvailable, value); }
        }

        /// <summary>
        /// Reads credentials first, because UpdateOptions calls the API with them, and refreshes
        /// the button last, because it depends on the selection that UpdateOptions leaves. With
        /// isAsync the work runs as a loading operation whose task is not awaited, so Init can
        /// return before loading ends; IsListLoaded marks the end.
        /// </summary>
        public void Init(bool isChanging, bool isAsync)
        {
            this.isChanging = isChanging;
            IsListLoaded = false;

            void action()
            {
                GetLoginInfo();
                UpdateOptions();
                ChangeButtonState();
                IsListLoaded = true;
            }

            if (isAsync)
            {
                LoadingOperation loadingOperation = new LoadingOperation(RendarelStrings.PleaseWait, RendarelStrings.Loading, 0, -1);
                LoadingService.ExecuteOperationAsync(loadingOperation, new Action(action)).ConfigureAwait(false);
            }
            else
            {
                action();
            }
        }

        /* Commands */
        public ICommand Connect => connectCommand ?? (connectCommand = new DelegateCommand(ExecuteConnect));
        private DelegateCommand connectCommand;
        /// <summary>
        /// Re-entrancy guards that ignore repeated taps while a run is in progress. Both select
        /// handlers share executingOption, so only one selection flow runs at a time.
        /// </summary>
        private bool executingConnect;
        private bool executingOption;

        /* Get login infos from registry, as the content manager's login keeps them */
        private void GetLoginInfo()
        {
            RegistryService.TryGetValue<string>("ContentToken", out string tempToken);
            token = tempToken;

            RegistryService.TryGetValue<string>("ContentTenant", out string tempTenant);
            tenant = tempTenant;

            RegistryService.TryGetValue<string>("ContentUser", out string tempUsername);
            username = tempUsername;

            RegistryService.TryGetValue<string>("ContentPassword", out string tempPassword);
            password = tempPassword;
        }

        /* Execute connect */
        private void ExecuteConnect()
        {
            if (executingConnect)
            {
                return;
            }
            executingConnect = true;

            /* Execute connect */
            TaskUtils.DoAction(() =>
            {
                try
                {
                    if (isLogout)
                    {
                        IoC.Instance.Resolve<LogoutViewModel>().Logout();
                        isChanging = false;
                        PlantName = null;
                        RemoteDeviceName = null;
                    }
                    else
                    {
                        DoConnect();
                    }
                }
                finally
                {
                    executingConnect = false;
                }

            }, nameof(ExecuteConnect));
        }

        /// <summary>
        /// Offers every plant ID held in Devices. Picking the plant already shown changes nothing.
        /// A new pick selects that plant's first device and clears the model and metrics. If the
        /// plant's devices were never fetched, Devices holds null, so the device row shows " " and
        /// nothing more is fetched until the user picks a device. Otherwise the models and then the
        /// metrics are fetched, and the first error is logged and shown.
        /// </summary>
        private void ExecuteSelectPlantOption(OptionAdapter adapter)
        {
            if (executingOption)
            {
                return;
            }
            executingOption = true;

            LoadingOperation loadingOperation = new LoadingOperation(RendarelStrings.PleaseWait, RendarelStrings.Loading, 0, -1);
            LoadingService.ExecuteOperation(loadingOperation, () =>
            {
                try
                {
                    // Only a result holding exactly one entry counts as a choice. A null result or
                    // any other length is treated as cancelled.
                    string[] result = DialogService.SelectInput(new DialogInputSettings(null, adapter.Name, Devices.Keys.Select(plant => plant.ID).ToList()));
                    if (result != null && result.Length == 1)
                    {
                        OptionAdapter deviceAdapter = Options.FirstOrDefault(option => option.Key == DEVICE_KEY);
                        if (adapter.Value != result[0])
                        {
                            adapter.Value = result[0];
                            SelectedPlant = Devices.Keys.First(plant => plant.ID == result[0]);
                            SelectedRemoteDevice = Devices[SelectedPlant]?.FirstOrDefault();
                            // A single space is the placeholder for an empty selection, the same
                            // one UpdateOptions uses for blank rows.
                            deviceAdapter.Value = SelectedRemoteDevice?.ID ?? " ";
                            SelectedModel = null;
                            SelectedMetrics = null;
                            if (SelectedRemoteDevice != null)
                            {
                                string error = UpdateModels(SelectedPlant, SelectedRemoteDevice);
                                if (string.IsNullOrWhiteSpace(error))
                                {
                                    error = UpdateMetrics(SelectedPlant, SelectedRemoteDevice);
                                }
                                if (!string.IsNullOrWhiteSpace(error))
                                {
                                    DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{error}");
                                    DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                                }
                            }
                        }
                    }
                }
                finally
                {
                    executingOption = false;
                }
            });
        }

        /// <summary>
        /// Resolves the plant from the plant row's current Value rather than from SelectedPlant.
        /// Devices are fetched on demand when that plant's entry is still null. After the pick,
        /// models and then metrics are fetched, and the first failure stops the flow. Any exception
        /// is swallowed by the catch, and finally always releases executingOption.
        /// </summary>
        private void ExecuteSelectDeviceOption(OptionAdapter adapter)
        {
            if (executingOption)
            {
                return;
            }
            executingOption = true;

            LoadingOperation loadingOperation = new LoadingOperation(RendarelStrings.PleaseWait, RendarelStrings.Loading, 0, -1);
            LoadingService.ExecuteOperation(loadingOperation, () =>
            {
                try
                {
                    OptionAdapter plantAdapter = Options.FirstOrDefault(option => option.Key == PLANT_KEY);
                    Plant plant = Devices.Keys.FirstOrDefault(p => p.ID == plantAdapter?.Value);
                    if (plant == null)
                    {
                        return;
                    }

                    if (Devices[plant] == null)
                    {
                        string error = UpdateDevices(plant);
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{error}");
                            // In verbose mode the dialog title is the fixed diagnosis text instead
                            // of the localized error title, while the message text is the same.
                            if (MobileWorkspace.IsVerboseEnabled)
                            {
                                DialogService.ShowMessage(new DialogMessageSettings(error, "Diagnosis: Login API response", DialogMessageType.Error));
                            }
                            else 
                            {
                                 DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                            }
                            return;
                        }
                    }

                    // Reached after a successful fetch too, because UpdateDevices stores an empty
                    // list when the response holds no resources.
                    if (Devices[plant] == null || Devices[plant].Count == 0)
                    {
                        DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{RendarelStrings.NoDeviceForPlant}");
                        DialogService.ShowMessage(new DialogMessageSettings(RendarelStrings.NoDeviceForPlant, RendarelStrings.Error, DialogMessageType.Error));
                        return;
                    }

                    string[] result = DialogService.SelectInput(new DialogInputSettings(null, adapter.Name, Devices[plant].Select(device => device.ID).ToList()));
                    if (result != null && result.Length == 1)
                    {
                        adapter.Value = result[0];
                        // First cannot miss here, because the choices shown were built from this
                        // same list.
                        SelectedRemoteDevice = Devices[plant].First(device => device.ID == result[0]);
                        string error = UpdateModels(plant, SelectedRemoteDevice);
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{error}");
                            if (MobileWorkspace.IsVerboseEnabled)
                            {
                                DialogService.ShowMessage(new DialogMessageSettings(error, "Diagnosis: Login API response", DialogMessageType.Error));
                            }
                            else 
                            {
                                 DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                            }
                            return;
                        }

                        error = UpdateMetrics(plant, SelectedRemoteDevice);
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{error}");
                            if (MobileWorkspace.IsVerboseEnabled)
                            {
                                DialogService.ShowMessage(new DialogMessageSettings(error, "Diagnosis: Login API response", DialogMessageType.Error));
                            }
                            else 
                            {
                                 DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                            }
                            return;
                        }

                        // In changing mode this turns the button into Logout when the pick matches
                        // the opened plant and device again, and into Connect otherwise.
                        if (isChanging)
                        {
                            ChangeButtonState();
                        }
                    }
                }
                catch
                {
                    //Do nothing
                }
                finally
                {
                    executingOption = false;
                }
            });
        }

        /// <summary>
        /// Needs both a plant and a device ID, and otherwise shows FillAllFields and stops. It
        /// closes the current workspace, blocking until Close finishes, and only then records the
        /// new static names. If SelectedModel or SelectedMetrics is null, the resulting exception
        /// lands in the catch below and its message is shown.
        /// </summary>
        private void DoConnect()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(SelectedPlant?.ID) || string.IsNullOrWhiteSpace(SelectedRemoteDevice?.ID))
                {
                    DialogService.ShowMessage(new DialogMessageSettings(RendarelStrings.FillAllFields, DialogMessageType.Exclamation));
                    return;
                }

                MobileWorkspace.Close(false).GetAwaiter().GetResult();

                // Set only after Close succeeds, so a failing Close leaves the previously opened
                // names in place.
                PlantName = SelectedPlant.ID;
                // In the parameter array built next, only metrics whose ID starts with "@" become
                // parameters, named without that prefix: "@Speed" gives "Speed" and "Temp" is
                // skipped. BOOL, STRING and REAL each map to their own DataKind value, and any
                // other type maps to a fourth one. Attributes gets its flag only for alarm
                // metrics.
                RemoteDeviceName = SelectedRemoteDevice.ID;

                /** Create parameters **/
                /**  Inputs  **/
                ParameterInfo[] inputs = SelectedMetrics.Where(metric => metric.ID.StartsWith("@")).
                    Select(metric => new ParameterInfo
                    {
                        Name = metric.ID.Substring(1),
                        DataKind = metric.Type == DType.BOOL ? (DataKind)1 :
                                   metric.Type == DType.STRING ? (DataKind)0x8000 :
                                   metric.Type == DType.REAL ? (DataKind)0x4000 :
                                   (DataKind)0x100,
                        ReadOnly = metric.ReadOnly,
                        Max = metric.Max.ToString(),
                        Min = metric.Min.ToString(),
                        Attributes = metric.IsAlarm ? 0x4000u : 0u,
                    }).ToArray();

                /* Create languages data */
                LanguageData[] languages = SelectedMetrics.SelectMany(m => m.Descriptions.Keys)?.Distinct()?.Select(langName => new LanguageData() { Name = langName })?.ToArray() ?? new LanguageData[0];
                // The language list is the distinct union of description keys across all metrics,
                // prefixed or not. Each language then gets one value per "@" metric, with an empty
                // string where that metric lacks the language: with languages "en" and "de" and
                // "@A" described only in "en", "de" gets ("A", "").
                languages.ForEach(lang =>
                {
                    lang.Values = SelectedMetrics.Where(metric => metric.ID.StartsWith("@")).
                        Select(metric => new LanguageValue(metric.ID.Substring(1), metric.Descriptions.ContainsKey(lang.Name) ? metric.Descriptions[lang.Name] : string.Empty)).ToArray();
                });

                /* Create workspace */
                string modelManufacturer = string.IsNullOrWhiteSpace(SelectedRemoteDevice.OvOemId) ? SelectedRemoteDevice.OemId : SelectedRemoteDevice.OvOemId;
                // Both this value and the manufacturer above switch on OvOemId alone, so the pair
                // always comes from the same source. When OvOemId is non-blank, OvMachineCode is
                // used even if it is blank.
                string machineCode = string.IsNullOrWhiteSpace(SelectedRemoteDevice.OvOemId) ? SelectedRemoteDevice.MachineCode : SelectedRemoteDevice.OvMachineCode;
                // Reset before loading, so the load does not start with a device type left over
                // from an earlier connection.
                MobileWorkspace.ConnectedDeviceType = DeviceType.UNKNOWN;
                // The model ID is split on ':' and its first and last segments are passed: "A:B:C"
                // gives "A" and "C", and an ID with no colon passes the same text twice.
                MobileWorkspace.LoadWorkspaceWelsalia(modelManufacturer, SelectedModel.ID.Split(':').First(), SelectedModel.ID.Split(':').Last(), machineCode, inputs, languages, token, tenant, username, password, SelectedPlant.ID, SelectedRemoteDevice.ID);
                MobileWorkspace.MenuTitle = SelectedPlant.ID;
            }
            catch (Exception e)
            {
                // Any failure in the steps above, including the blocking Close, is logged with a
                // UTC timestamp and shown using the exception message.
                string msg = e.Message;
                DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{msg}");
                DialogService.ShowMessage(new DialogMessageSettings(msg, RendarelStrings.Error, DialogMessageType.Error));
            }
        }

        /* Options */
        private void UpdateOptions()
        {
            string error = UpdatePlants();
            if (!string.IsNullOrWhiteSpace(error))
            {
                DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{error}");
                if (MobileWorkspace.IsVerboseEnabled)
                {
                    DialogService.ShowMessage(new DialogMessageSettings(error, "Diagnosis: Login API response", DialogMessageType.Error));
                }
                else 
                {
                    DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                }
                return;
            }

            SelectedPlant = null;
            SelectedRemoteDevice = null;
            SelectedModel = null;
            SelectedMetrics = null;

            // Normal mode. UpdatePlants already returned an error for an empty list, so reaching
            // the else below means more than one plant.
            if (!isChanging)
            {
                /* In this case, we start by updating the Plant list and selecting it if found only one plant */
                if (Devices.Count == 1)
                {
                    SelectedPlant = Devices.Keys.First();
                    DispatcherService.ExecuteOnUiThread(() =>
                    {
                        Options.Clear();
                        Options.Add(new OptionAdapter(PLANT_KEY, RendarelStrings.Plants, SelectedPlant.ID, ExecuteSelectPlantOption, false));
                    });

                    /* Then we update the Device list and select it if found only one Device */
                    if (Devices[SelectedPlant] == null)
                    {
                        error = UpdateDevices(SelectedPlant);
                    }
                    // The error is blank after a successful fetch. Any device count other than
                    // one, such as three or zero, adds a device row for a manual pick and stops
                    // here.
                    if (string.IsNullOrWhiteSpace(error) && (Devices[SelectedPlant] == null || Devices[SelectedPlant].Count != 1))
                    {
                        if (!string.IsNullOrWhiteSpace(RemoteDeviceName))
                        {
                            // Devices holds exactly one entry here, so this is the selected
                            // plant's list, filled by UpdateDevices above. A RemoteDeviceName not
                            // in that list leaves the row showing " ".
                            SelectedRemoteDevice = Devices.FirstOrDefault().Value.FirstOrDefault(d => d.ID == RemoteDeviceName);
                            DispatcherService.ExecuteOnUiThread(() =>
                            {
                                Options.Add(new OptionAdapter(DEVICE_KEY, RendarelStrings.Devices, SelectedRemoteDevice?.ID ?? " ", ExecuteSelectDeviceOption, false));
                            });
                        }
                        else
                        {
                            DispatcherService.ExecuteOnUiThread(() =>
                            {
                                Options.Add(new OptionAdapter(DEVICE_KEY, RendarelStrings.Devices, " ", ExecuteSelectDeviceOption, false));
                            });
                        }
                        return;
                    }
                    else if (!string.IsNullOrWhiteSpace(error))
                    {
                        DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{error}");
                        DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                        return;
                    }

                    /* Then we update the Model list and select it if found only one Model */
                    if (Devices[SelectedPlant].Count == 1)
                    {
                        SelectedRemoteDevice = Devices[SelectedPlant].First();
                        DispatcherService.ExecuteOnUiThread(() =>
                        {
                            Options.Add(new OptionAdapter(DEVICE_KEY, RendarelStrings.Devices, SelectedRemoteDevice.ID, ExecuteSelectDeviceOption, false));
                        });

                        error = UpdateModels(SelectedPlant, SelectedRemoteDevice);
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                            return;
                        }

                        /* Then we update the Metric list */
                        error = UpdateMetrics(SelectedPlant, SelectedRemoteDevice);
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{error}");
                            DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                            return;
                        }

                        /* Finally if we have Plant, Device, Model and Metrics, we connect */
                        DoConnect();
                        return;
                    }
                }
                else
                {
                    DispatcherService.ExecuteOnUiThread(() =>
                    {
                        Options.Clear();
                        Options.Add(new OptionAdapter(PLANT_KEY, RendarelStrings.Plants, " ", ExecuteSelectPlantOption, false));
                        Options.Add(new OptionAdapter(DEVICE_KEY, RendarelStrings.Devices, " ", ExecuteSelectDeviceOption, false));
                    });
                }
            }
            else
            {
                // Changing mode does nothing further when no plant is recorded as opened.
                if (!string.IsNullOrWhiteSpace(PlantName))
                {
                    // Fetches the plant list again before looking up PlantName, which leaves every
                    // device list in Devices null once more.
                    error = UpdatePlants();
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{error}");
                        DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                        return;
                    }
                    // A plant that is no longer listed gives blank rows, so the user must pick
                    // again.
                    SelectedPlant = Devices.Keys.FirstOrDefault(p => p.ID == PlantName);
                    if (SelectedPlant == null)
                    {
                        DispatcherService.ExecuteOnUiThread(() =>
                        {
                            Options.Add(new OptionAdapter(PLANT_KEY, RendarelStrings.Plants, " ", ExecuteSelectPlantOption, false));
                            Options.Add(new OptionAdapter(DEVICE_KEY, RendarelStrings.Devices, " ", ExecuteSelectDeviceOption, false));
                        });
                        return;
                    }
                    DispatcherService.ExecuteOnUiThread(() =>
                    {
                        Options.Add(new OptionAdapter(PLANT_KEY, RendarelStrings.Plants, SelectedPlant.ID, ExecuteSelectPlantOption, false));
                    });

                    // Devices are always fetched here, because the plant fetch above reset this
                    // plant's list to null. The device row is added only when a device was
                    // recorded as opened.
                    if (!string.IsNullOrWhiteSpace(RemoteDeviceName))
                    {
                        /* Then we update the Device list and select it*/
                        error = UpdateDevices(SelectedPlant);
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {RendarelStrings.Error}:{error}");
                            DialogService.ShowMessage(new DialogMessageSettings(error, RendarelStrings.Error, DialogMessageType.Error));
                            return;
                        }

                        SelectedRemoteDevice = Devices[SelectedPlant].FirstOrDefault(d => d.ID == RemoteDeviceName);
                        DispatcherService.ExecuteOnUiThread(() =>
                        {
                            Options.Add(new OptionAdapter(DEVICE_KEY, RendarelStrings.Devices, SelectedRemoteDevice?.ID ?? " ", ExecuteSelectDeviceOption, false));
                        });
                    }
                }
            }
        }

        /// <summary>
        /// In changing mode the button reads Logout only when both selections match the opened
        /// names. For example, with plant "P1" and device "D1" opened, re-selecting "D2" shows
        /// Connect and sets isLogout to false. In normal mode only the text is set and isLogout is
        /// left as it was.
        /// </summary>
        public void ChangeButtonState()
        {
            if (isChanging)
            {
                if (SelectedPlant != null && SelectedRemoteDevice != null && SelectedPlant.ID == PlantName && SelectedRemoteDevice.ID == RemoteDeviceName)
                {
                    ButtonText = RendarelStrings.Logout;
                    isLogout = true;
                }
                else
                {
                    ButtonText = RendarelStrings.Connect;
                    isLogout = false;
                }
            }
            else
            {
                ButtonText = RendarelStrings.Connect;
            }
        }

        /* Update Plant list */
        private string UpdatePlants()
        {
            string response = null;
            try
            {
                using HttpResponseMessage result = WelsaliaAPI.GetTeraPlants(token, tenant).Result;
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    if (MobileWorkspace.IsVerboseEnabled)
                    {
                        // The verbose form starts with a line break and adds the numeric status
                        // and reason, for example a newline, then "401:Unauthorized", another
                        // newline and the localized message.
                        return Environment.NewLine + ((int)result.StatusCode).ToString() + ":" + result.ReasonPhrase + Environment.NewLine + RendarelStrings.PlantListingFailed;
                    }
                    return RendarelStrings.PlantListingFailed;
                }
                response = result.Content.ReadAsStringAsync().Result;
            }
            catch
            {
                return RendarelStrings.PlantListingFailed;
            }

            Devices?.Clear();
            try
            {
                IEnumerable<Plant> plants = JsonConvert.DeserializeObject<CustomResponse<Plant>>(response).Resources;
                foreach (Plant plant in plants)
                {
                    // Plants are matched by ID, not by object, so a second entry with ID "P1" is
                    // skipped and the first one is kept. A null Resources makes the foreach throw,
                    // which the catch turns into PlantListingFailed.
                    if (!Devices.Any(tuple => tuple.Key.ID == plant.ID))
                    {
                        Devices.Add(plant, null);
                    }
                }
            }
            catch
            {
                if (MobileWorkspace.IsVerboseEnabled)
                {
                    return RendarelStrings.PlantListingFailed + Environment.NewLine + Environment.NewLine + response;
                }
                return RendarelStrings.PlantListingFailed;
            }
            // An empty but valid list still counts as a failure: IsContentAvailable is set to
            // false and NoDeviceAvailable is returned.
            if (Devices.Count > 0)
            {
                IsContentAvailable = true;
                return null;
            }
            else
            {
                IsContentAvailable = false;
                return RendarelStrings.NoDeviceAvailable;
            }
        }

        /* Update Device list */
        private string UpdateDevices(Plant plant)
        {
            string response = null;
            try
            {
                using HttpResponseMessage result = WelsaliaAPI.GetDevices(token, tenant, plant.ID).Result;
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    if (MobileWorkspace.IsVerboseEnabled)
                    {
                        return Environment.NewLine + ((int)result.StatusCode).ToString() + ":" + result.ReasonPhrase + Environment.NewLine + RendarelStrings.DeviceListingFailed;
                    }
                    return RendarelStrings.DeviceListingFailed;
                }
                response = result.Content.ReadAsStringAsync().Result;
            }
            catch
            {
                return RendarelStrings.DeviceListingFailed;
            }

            try
            {
                CustomResponse<Device> result = JsonConvert.DeserializeObject<CustomResponse<Device>>(response);
                Devices[plant] = result?.Resources?.ToList() ?? new List<Device>();
            }
            catch
            {
                if (MobileWorkspace.IsVerboseEnabled)
                {
                    return RendarelStrings.DeviceListingFailed + Environment.NewLine + Environment.NewLine + response;
                }
                return RendarelStrings.DeviceListingFailed;
            }
            return null;
        }

        /* Update Model list */
        private string UpdateModels(Plant plant, Device device)
        {
            string response = null;
            try
            {
                using HttpResponseMessage result = WelsaliaAPI.GetModels(token, tenant, plant.ID, device.ID).Result;
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    if (MobileWorkspace.IsVerboseEnabled)
                    {
                        return Environment.NewLine + ((int)result.StatusCode).ToString() + ":" + result.ReasonPhrase + Environment.NewLine + RendarelStrings.ModelListingFailed;
                    }
                    return RendarelStrings.ModelListingFailed;
                }
                response = result.Content.ReadAsStringAsync().Result;
            }
            catch
            {
                return RendarelStrings.ModelListingFailed;
            }

            try
            {
                CustomResponse<Model> result = JsonConvert.DeserializeObject<CustomResponse<Model>>(response);
                SelectedModel = result.Resources.FirstOrDefault(model => model.IsMain);
                if (SelectedModel == null)
                {
                    return RendarelStrings.ModelListingFailed;
                }
            }
            catch
            {
                if (MobileWorkspace.IsVerboseEnabled)
                {
                    return RendarelStrings.ModelListingFailed + Environment.NewLine + Environment.NewLine + response;
                }
                return RendarelStrings.ModelListingFailed;
            }
            return null;
        }

        /* Update Metric list */
        private string UpdateMetrics(Plant plant, Device device)
        {
            string response = null;
            try
            {
                using HttpResponseMessage result = WelsaliaAPI.GetMetrics(token, tenant, plant.ID, device.ID).Result;
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    if (MobileWorkspace.IsVerboseEnabled)
                    {
                        return Environment.NewLine + ((int)result.StatusCode).ToString() + ":" + result.ReasonPhrase + Environment.NewLine + RendarelStrings.MetricListingFailed;
                    }
                    return RendarelStrings.MetricListingFailed;
                }
                response = result.Content.ReadAsStringAsync().Result;
            }
            catch
            {
                return RendarelStrings.MetricListingFailed;
            }

            try
            {
                CustomResponse<Metric> result = JsonConvert.DeserializeObject<CustomResponse<Metric>>(response);
                SelectedMetrics = result.Resources.ToList();
            }
            catch
            {
                if (MobileWorkspace.IsVerboseEnabled)
                {
                    return RendarelStrings.MetricListingFailed + Environment.NewLine + Environment.NewLine + response;
                }
                return RendarelStrings.MetricListingFailed;
            }
            return null;
        }
    }
}
