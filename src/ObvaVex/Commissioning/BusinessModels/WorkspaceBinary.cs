/*
 * Keeps a workspace's binary file in step with the configurations, profiles and languages chosen
 * to be embedded in it. Initialize subscribes to target connect and disconnect messages, then
 * validates the base binary with Check and, if it passes, runs Load, Clear and Save in that order.
 * Load rebuilds the embedded collections from the file's blocks, sets Loaded and only then
 * attaches change handlers. From then on, every add or remove triggers Save, which regenerates the
 * three block groups and writes a file named after their CRCs. MaxFileSize from Check, DeviceSize
 * from the connected target and FileSize from disk together decide CanDownload.
 */
using Zalmerio.CCFile;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Components;
using ObvaVex.Components.Collections;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Compression;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Targeting.Messages;
using ObvaVex.Targeting.Resources;
using ObvaVex.Targeting.Services;
using ObvaVex.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace ObvaVex.Commissioning.BusinessModels
{
    public class WorkspaceBinary : NotificableEntity
    {
        /// <summary>
        /// AttachEvents and DetachEvents cast this list to INotifyCollectionChanged, so it must
        /// stay an observable collection type.
        /// </summary>
        private readonly IList<Configuration> embeddedConfigurations = new DispatchedObservableCollection<Configuration>();

        /// <summary>
        /// Set by UpdateTargetInfo; when true, CanDownload skips the target and DeviceSize checks.
        /// </summary>
        private bool isSimulatorConnected = false;

        private ObservableCollection<Language> embeddedLanguages;

        private ObservableCollection<Profile> embeddedProfiles;

        private bool loaded;

        private double memoryOccupationPercentage;

        private TargetInfo targetInfo;

        private ILoadingService loadingService;

        #region Commands
        private ICommand cmdAddOrRemoveConfiguration;

        private ICommand cmdAddOrRemoveProfile;

        private ICommand cmdAddOrRemoveLanguage;

        private ICommand cmdDownload;
        #endregion

        public bool CanDownload
        {
            get
            {
                // Computed, so change notification is raised by hand from UpdateBinaryInfo and the
                // TargetInfo setter. Example: MaxFileSize 1000, FileSize 800, DeviceSize 600 gives
                // false on a real target but true on a simulator.
                return Loaded && FileSize > 0 && MaxFileSize > 0 && FileSize <= MaxFileSize && ((TargetInfo != null && DeviceSize > 0 && FileSize <= DeviceSize) || isSimulatorConnected);
            }
        }

        /// <summary>
        /// Holds MaxSize plus ReservedSize of the connected target's code segment, or -1 when the
        /// device is unknown.
        /// </summary>
        public long DeviceSize
        {
            get => deviceSize;
            set => SetProperty(ref deviceSize, value);
        }
        private long deviceSize;

        public long FileSize
        {
            get => fileSize;
            set => SetProperty(ref fileSize, value);
        }
        private long fileSize;

        /// <summary>
        /// Set only by Check: the code segment size of the device named in the binary, or -1 when
        /// that device is unknown; 0 until Check succeeds. Any value of 0 or below disables
        /// download and makes SizeExceed false.
        /// </summary>
        public long MaxFileSize
        {
            get => maxFileSize;
            private set => SetProperty(ref maxFileSize, value);
        }
        private long maxFileSize;

        public CCFileManager CCFile
        {
            get => ccFile;
            private set => SetProperty(ref ccFile, value);
        }
        private CCFileManager ccFile;

        public Profile EmbeddedProfile
        {
            // When the collection is empty, the NoProfile placeholder is returned instead of null.
            get => EmbeddedProfiles.FirstOrDefault() ?? WorkspaceManagerViewModel.NoProfile;
            set
            {
                // NoProfile is the UI's "none" choice, so selecting it empties the collection.
                if (value == WorkspaceManagerViewModel.NoProfile)
                {
                    value = null;
                }

                if (EmbeddedProfile != value)
                {
                    // When the collection is empty, this removes the placeholder, which is not in
                    // the list, so nothing changes.
                    EmbeddedProfiles.Remove(EmbeddedProfile);

                    if (value != null)
                    {
                        EmbeddedProfiles.Add(value);
                    }

                    OnPropertyChanged(nameof(EmbeddedProfile));

                    // Save returns at once while Loaded is false, so setting this during
                    // Deinitialize writes nothing.
                    this.Save();
                }
            }
        }

        public IList<Configuration> EmbeddedConfigurations => embeddedConfigurations;

        public ObservableCollection<Language> EmbeddedLanguages => embeddedLanguages ?? (embeddedLanguages = new ObservableCollection<Language>());

        public ObservableCollection<Profile> EmbeddedProfiles => embeddedProfiles ?? (embeddedProfiles = new ObservableCollection<Profile>());

        /// <summary>
        /// Depends on workspacePath, which Initialize sets and Deinitialize nulls; read it only
        /// between those calls.
        /// </summary>
        public string BaseFilePath => PathUtils.Combine(new[] { workspacePath, Name });

        public string FilePath
        {
            get
            {
                // Example: base "Plant-v3.bin" with CRCs 0x1A2B3C4D, 0 and 0xFF gives
                // "Plant-v3-C#1A2B3C4D-P#00000000-D#000000FF.bin" in the same folder. Reflects
                // crcInfo as it stands, so it changes after every Save.
                string fileName = $"{Path.GetFileNameWithoutExtension(BaseFilePath)}-C#{CrcInfo.BinConfigsCrc.ToString("X8")}-P#{CrcInfo.ProfilesCrc.ToString("X8")}-D#{CrcInfo.DescriptionsCrc.ToString("X8")}.bin";

                return PathUtils.Combine(new[] { Path.GetDirectoryName(BaseFilePath), fileName });
            }
        }

        public bool Loaded
        {
            get => loaded;
            set => SetProperty(ref loaded, value);
        }

        public double MemoryOccupationPercentage
        {
            get => memoryOccupationPercentage;
            set => SetProperty(ref memoryOccupationPercentage, value);
        }

        public bool SizeExceed => MaxFileSize > 0 && FileSize > MaxFileSize;

        /// <summary>
        /// Example: Info.Name "Plant" and Version "3" give "Plant-v3.bin".
        /// </summary>
        public string Name => workspace.Info.Name + "-v" + workspace.Info.Version + ".bin";

        private readonly Workspace workspace;

        private string workspacePath;

        public TargetInfo TargetInfo
        {
            get => targetInfo;
            private set
            {
                targetInfo = value;
                // Only CanDownload is notified; TargetInfo itself raises no change event.
                OnPropertyChanged(nameof(CanDownload));
            }
        }

        public CommissioningCrcInfo CrcInfo => crcInfo;

        private CommissioningCrcInfo crcInfo;

        public ILoadingService LoadingService => loadingService ?? (loadingService = IoC.Instance.Resolve<ILoadingService>());

        public ICommand CmdAddOrRemoveConfiguration => cmdAddOrRemoveConfiguration ?? (cmdAddOrRemoveConfiguration = new DelegateCommand<Configuration>(config => AddOrRemoveConfiguration(config)));

        public ICommand CmdAddOrRemoveProfile => cmdAddOrRemoveProfile ?? (cmdAddOrRemoveProfile = new DelegateCommand<Profile>(profile => AddOrRemoveProfile(profile)));

        public ICommand CmdAddOrRemoveLanguage => cmdAddOrRemoveLanguage ?? (cmdAddOrRemoveLanguage = new DelegateCommand<Language>(language => AddOrRemoveLanguage(language)));

        public ICommand CmdDownload => cmdDownload ?? (cmdDownload = new DelegateCommand<RuntimeTarget>(target => Download(target)));

        public WorkspaceBinary(Workspace workspace)
        {
            this.workspace = workspace;
        }

        #region Methods

        /// <summary>
        /// Inserts before the first item whose name sorts after the new one, so a name-sorted list
        /// stays sorted. Example: [A, C] plus B finds index 1, giving [A, B, C]; adding D finds -1
        /// and appends. Duplicates are not checked here.
        /// </summary>
        public void AddConfiguration(Configuration configuration)
        {
            int index = EmbeddedConfigurations.IndexOf(item => string.Compare(configuration.Name, item.Name) < 0);

            if (index != -1)
            {
                EmbeddedConfigurations.Insert(index, configuration);
            }
            else
            {
                EmbeddedConfigurations.Add(configuration);
            }
        }

        /// <summary>
        /// Same sorted insert as AddConfiguration, by language name.
        /// </summary>
        public void AddLanguage(Language language)
        {
            int index = EmbeddedLanguages.IndexOf(item => string.Compare(language.Name, item.Name) < 0);

            if (index != -1)
            {
                EmbeddedLanguages.Insert(index, language);
            }
            else
            {
                EmbeddedLanguages.Add(language);
            }
        }

        /// <summary>
        /// Same sorted insert as AddConfiguration, by profile name.
        /// </summary>
        public void AddProfile(Profile profile)
        {
            int index = EmbeddedProfiles.IndexOf(item => string.Compare(profile.Name, item.Name) < 0);

            if (index != -1)
            {
                EmbeddedProfiles.Insert(index, profile);
            }
            else
            {
                EmbeddedProfiles.Add(profile);
            }
        }

        /// <summary>
        /// Deletes every CRC-tagged sibling, meaning *.bin files starting with the base name plus
        /// "-C#" (case-insensitive). The untagged base file and excludeFilePath are kept. Example:
        /// for "Plant-v3.bin", "Plant-v3-C#…bin" is deleted but "Plant-v30-C#…bin" is not.
        /// </summary>
        private void Clear(string excludeFilePath = null)
        {
            string baseFolder = Path.GetDirectoryName(BaseFilePath);
            string name = Path.GetFileNameWithoutExtension(BaseFilePath);

            foreach (var filePath in Directory.GetFiles(baseFolder, "*.bin"))
            {
                if (PathUtils.Compare(filePath, BaseFilePath) != 0
                    && PathUtils.Compare(filePath, excludeFilePath) != 0
                    && Path.GetFileName(filePath).StartsWith(name + "-C#", StringComparison.OrdinalIgnoreCase))
                {
                    FileUtils.DeleteSafe(filePath);
                }
            }
        }

        /// <summary>
        /// Returns null or empty on success and a message otherwise; Initialize tests it with
        /// IsNullOrEmpty. As a side effect, a successful match sets MaxFileSize. A mismatch leaves
        /// MaxFileSize as it was.
        /// </summary>
        public string Check(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return string.Format(ComponentsStrings.InvalidPath, filePath);
            }

            CCFileManager ccFile = new CCFileManager();

            try
            {
                // Only CCFileException is turned into a message; other exceptions propagate to the
                // caller.
                ccFile.ReadFile(filePath);
            }
            catch (CCFileException e)
            {
                IoC.Instance.Resolve<ObvaVex.Services.ILoggerService>().Trace(e.Message, e);
                return TargetingStrings.CannotOpenBinaryFile;
            }

            CommissioningInfo commInfo = GetCommissioningInfo(ccFile);

            if (commInfo == null)
            {
                return CommissioningStrings.CommissioningDataNotFoundIntoBinary;
            }

            // An empty result means the binary's commissioning info matches this workspace.
            string result = workspace.Match(commInfo.Info, false);

            if (string.IsNullOrEmpty(result))
            {
                // Block (953, 17) carries the family and device ids used to look up the target's
                // memory layout.
                BinaryDeviceInfo binDevInfo = new BinaryDeviceInfo(ccFile.GetBlock(953, 17).Data);
                var targetInfo = TargetsInfoManager.GetTargetInfo(binDevInfo.FamilyId, binDevInfo.DeviceId);

                if (targetInfo != null)
                {
                    var segment = targetInfo.Runtime.GetSegment(MemorySegment.Code);
                    MaxFileSize = segment.MaxSize + segment.ReservedSize;
                    return result;
                }
                else
                {
                    MaxFileSize = -1;
                }
            }

            return result;
        }

        public void Deinitialize()
        {
            // Loaded is cleared first so that the collection clears and the EmbeddedProfile reset
            // below reach a Save that returns at once.
            Loaded = false;
            workspacePath = null;
            CCFile = null;
            // Handlers are detached before clearing, so the Reset events raised by Clear do not
            // reach OnEmbeddedItemsChanged.
            DetachEvents();
            EmbeddedConfigurations.Clear();
            EmbeddedProfile = null;
            EmbeddedProfiles.Clear();
            EmbeddedLanguages.Clear();
            crcInfo = default(CommissioningCrcInfo);
            Messenger.Instance.Unregister(this);
            OnPropertyChanged(nameof(Loaded));
        }

        public void Download(RuntimeTarget target)
        {
            // Does nothing, with no message, when the target is null or offline or the file cannot
            // be downloaded.
            if (target != null && target.OnLine && Loaded && CanDownload)
            {
                LoadingOperation operation = new LoadingOperation(ComponentsStrings.LoadingPleaseWait, ComponentsStrings.Download);
                // The full download of the current CRC-named file runs asynchronously under the
                // loading service, with the operation reporting progress.
                LoadingService.ExecuteOperationAsync(operation, () =>
                {
                    target.FullDownload(FilePath, operation);
                });
            }
        }

        public void Initialize(string workspacePath)
        {
            this.workspacePath = workspacePath;
            // Each Initialize adds a registration; Deinitialize removes it via Unregister.
            Messenger.Instance.Register<TargetMessage>(this, message =>
            {
                switch (message.Operation)
                {
                    case TargetOperation.Connect:
                        {
                            // Assumes the message's target is a RuntimeTarget; a different type
                            // fails this cast.
                            UpdateTargetInfo((RuntimeTarget)message.Target);
                            break;
                        }
                    case TargetOperation.Disconnect:
                        {
                            UpdateTargetInfo();
                            break;
                        }
                }
            });

            // A missing base file fails Check with InvalidPath, leaving the binary unloaded and
            // Save inert.
            if (string.IsNullOrEmpty(Check(BaseFilePath)))
            {
                Load();
                // Deletes all tagged siblings before Save writes a fresh one, if the regenerated
                // blocks changed the file.
                Clear();
                Save();
            }
        }

        /// <summary>
        /// Always reads the untagged base file, not a CRC-named output. Profile and language names
        /// that the workspace no longer has are dropped silently.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(BaseFilePath))
            {
                return;
            }

            CCFile = new CCFileManager();
            CCFile.ReadFile(BaseFilePath);

            // The CRCs recomputed here feed FilePath, so UpdateBinaryInfo below measures the file
            // those CRCs name.
            foreach (ProfileData data in GetProfilesData(CCFile, out crcInfo.ProfilesCrc))
            {
                Profile profile = workspace.Profiles.FirstOrDefault(item => item.Name == data.Name);

                if (profile != null)
                {
                    EmbeddedProfiles.Add(profile);
                }
            }

            CCBlock block = ccFile.GetBlock(955, 5);

            if (block != null)
            {
                // Each entry pairs a configuration name with its AutoStart flag, which is copied
                // onto the workspace configuration. BinConfigsCrc is set only when this block
                // exists.
                foreach (var nameAndStart in BinaryConfig.GetEmbeddedConfigurationsNames(block.Data, out crcInfo.BinConfigsCrc))
                {
                    Configuration config = workspace.GetConfiguration(nameAndStart.Key);

                    if (config != null)
                    {
                        config.AutoStart = nameAndStart.Value;
                        EmbeddedConfigurations.Add(config);
                    }
                }
            }

            foreach (LanguageData data in GetLanguagesData(CCFile, out crcInfo.DescriptionsCrc))
            {
                Language language = workspace.GetLanguage(data.Name);

                if (language != null)
                {
                    EmbeddedLanguages.Add(language);
                }
            }

            // Picks up a target that was already active before the Connect message registration
            // existed.
            UpdateTargetInfo(IoC.Instance.Resolve<ITargetsManager>().ActiveTarget as RuntimeTarget);

            UpdateBinaryInfo();

            OnPropertyChanged(nameof(EmbeddedProfile));

            Loaded = true;
            // Attached last, so the Adds made while loading do not trigger Save.
            AttachEvents();
        }

        public void RemoveConfiguration(Configuration configuration)
        {
            EmbeddedConfigurations.Remove(configuration);
        }

        public void RemoveLanguage(Language language)
        {
            EmbeddedLanguages.Remove(language);
        }

        public void RemoveProfile(Profile profile)
        {
            EmbeddedProfiles.Remove(profile);
        }

        public void Save()
        {
            if (!Loaded)
            {
                return;
            }

            // The CRCs must be updated before FilePath is read below, because the file name is
            // built from them.
            crcInfo.ProfilesCrc = GenerateBinaryProfiles();
            crcInfo.BinConfigsCrc = GenerateBinaryConfigurations();
            crcInfo.DescriptionsCrc = GenerateBinaryDescriptions();

            if (CCFile.Modified)
            {
                CCFile.FileName = FilePath;
                CCFile.SaveFile(OutputType.File);
                UpdateBinaryInfo();

                // A file over MaxFileSize is itself CRC-tagged, so Clear with no exclusion deletes
                // it too. FileSize and SizeExceed keep the values just measured, so the oversize
                // state stays visible.
                if (SizeExceed)
                {
                    Clear();
                }
                else
                {
                    Clear(FilePath);
                }
            }
        }

        /// <summary>
        /// Removes the old profile blocks, then rebuilds them only when profiles are embedded. The
        /// returned CRC covers each exported profile's bytes in collection order, so reordering
        /// changes the file name. With no profiles, it is the value of a Crc32 that was given no
        /// input.
        /// </summary>
        private uint GenerateBinaryProfiles()
        {
            CCFile.RemoveAnyBlock(955, 2);
            CCFile.RemoveAnyBlock(955, 8);

            Crc32 profilesCrc = new Crc32();

            if (EmbeddedProfiles.Count > 0)
            {
                TarArchive archive = new TarArchive();

                foreach (Profile profile in EmbeddedProfiles)
                {
                    ProfileData profileData = workspace.ExportProfile(profile);

                    var content = profileData.GetBytes();

                    profilesCrc.Update(content);
                    archive.Add($"{profileData.Name}.stprofile", content);
                }

                var compressedData = CompressionHeader.Compress(archive.Save(), CompressionType.Raw, CompressionHeader.FileTypes.Commissioning, CompressionLevel.Normal);
                CCBlock profilesBlock = new CCBlock(955, 2, compressedData);

                CCFile.AddBlock(profilesBlock);
                // BitConverter.GetBytes uses the machine's byte order.
                CCFile.AddBlock(new CCBlock(955, 8, BitConverter.GetBytes(profilesCrc.Value)));
            }

            return profilesCrc.Value;
        }

        private uint GenerateBinaryConfigurations()
        {
            CCFile.RemoveAnyBlock(955, 5);
            CCFile.RemoveAnyBlock(955, 10);

            // Configuration generation needs the commissioning info from block (955, 1), which
            // these removals leave untouched.
            CommissioningInfo commInfo = GetCommissioningInfo(CCFile);

            var binConfigurations = BinaryConfig.GenerateBinaryConfigurations(EmbeddedConfigurations, commInfo, out uint crc);

            // A null result leaves both configuration blocks absent, but the CRC is still returned
            // and used in the file name.
            if (binConfigurations != null)
            {
                CCFile.AddBlock(new CCBlock(955, 5, binConfigurations));
                CCFile.AddBlock(new CCBlock(955, 10, BitConverter.GetBytes(crc)));
            }

            return crc;
        }

        /// <summary>
        /// Same pattern as GenerateBinaryProfiles. Each language is saved as XML without
        /// indentation options, encoded as UTF-8 and stored as "&lt;name&gt;.stlang". Blocks (955,
        /// 4) and (955, 9) hold the archive and the CRC.
        /// </summary>
        private uint GenerateBinaryDescriptions()
        {
            CCFile.RemoveAnyBlock(955, 4);
            CCFile.RemoveAnyBlock(955, 9);

            Crc32 descriptionsCrc = new Crc32();

            if (EmbeddedLanguages.Count > 0)
            {
                TarArchive archive = new TarArchive();

                foreach (Language language in EmbeddedLanguages)
                {
                    LanguageData languageData = language.Save();
                    string content = XmlUtils.ToXml(languageData, false, false, false);
                    byte[] binary = System.Text.Encoding.UTF8.GetBytes(content);

                    descriptionsCrc.Update(binary);

                    archive.Add($"{languageData.Name}.stlang", binary);
                }

                var compressedData = CompressionHeader.Compress(archive.Save(), CompressionType.Raw, CompressionHeader.FileTypes.Descriptions, CompressionLevel.Normal);
                CCBlock profilesBlock = new CCBlock(955, 4, compressedData);

                CCFile.AddBlock(profilesBlock);
                CCFile.AddBlock(new CCBlock(955, 9, BitConverter.GetBytes(descriptionsCrc.Value)));
            }

            return descriptionsCrc.Value;
        }

        /// <summary>
        /// Toggle behind CmdAddOrRemoveConfiguration; Contains is checked first, so the toggle
        /// never adds a duplicate.
        /// </summary>
        private void AddOrRemoveConfiguration(Configuration configuration)
        {
            if (EmbeddedConfigurations.Contains(configuration))
            {
                RemoveConfiguration(configuration);
            }
            else
            {
                AddConfiguration(configuration);
            }
        }

        private void AddOrRemoveLanguage(Language language)
        {
            if (EmbeddedLanguages.Contains(language))
            {
                RemoveLanguage(language);
            }
            else
            {
                AddLanguage(language);
            }
        }

        private void AddOrRemoveProfile(Profile profile)
        {
            if (EmbeddedProfiles.Contains(profile))
            {
                RemoveProfile(profile);
            }
            else
            {
                AddProfile(profile);
            }
        }

        /// <summary>
        /// Each call adds one more subscription, so calls must pair with DetachEvents. Removing a
        /// configuration from the workspace removes it here as well, and that in turn triggers Save
        /// through OnEmbeddedItemsChanged.
        /// </summary>
        private void AttachEvents()
        {
            ((INotifyCollectionChanged)EmbeddedConfigurations).CollectionChanged += OnEmbeddedItemsChanged;
            EmbeddedProfiles.CollectionChanged += OnEmbeddedItemsChanged;
            EmbeddedLanguages.CollectionChanged += OnEmbeddedItemsChanged;
            ((INotifyCollectionChanged)workspace.Configurations).CollectionChanged += OnWorkspaceConfigurationsChanged;
        }

        private void OnWorkspaceConfigurationsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Remove is handled; Replace and Reset on the workspace list leave embedded
            // configurations as they are.
            if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                return;
            }

            foreach (var item in e.OldItems)
            {
                RemoveConfiguration((Configuration)item);
            }
        }

        private void DetachEvents()
        {
            ((INotifyCollectionChanged)EmbeddedConfigurations).CollectionChanged -= OnEmbeddedItemsChanged;
            EmbeddedProfiles.CollectionChanged -= OnEmbeddedItemsChanged;
            EmbeddedLanguages.CollectionChanged -= OnEmbeddedItemsChanged;
            ((INotifyCollectionChanged)workspace.Configurations).CollectionChanged -= OnWorkspaceConfigurationsChanged;
        }

        private void OnEmbeddedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Move, Replace and Reset do not save, so Clear on these collections writes nothing.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                Save();
            }
        }

        private void UpdateTargetInfo(RuntimeTarget target = null)
        {
            // A null or offline target clears target state, which disables download unless the
            // file fits and a simulator is connected.
            if (target == null || !target.OnLine)
            {
                isSimulatorConnected = false;
                TargetInfo = null;
                return;
            }

            ushort famId = target.Master.DeviceID.DevFamilyId;
            ushort devModelId = target.Master.DeviceID.DevModelId;
            isSimulatorConnected = target.IsSimulator;

            // TargetInfo is assigned before DeviceSize, so its CanDownload notification fires
            // while DeviceSize still holds the previous target's value.
            TargetInfo = TargetsInfoManager.GetTargetInfo(famId, devModelId);
            if (TargetInfo != null)
            {
                var segment = TargetInfo.Runtime.GetSegment(MemorySegment.Code);
                DeviceSize = segment.MaxSize + segment.ReservedSize;
            }
            else
            {
                DeviceSize = -1;
            }
        }

        private void UpdateBinaryInfo()
        {
            // Measures the CRC-named output file, not the base file; a missing file counts as size
            // 0.
            FileInfo info = new FileInfo(FilePath);

            if (info.Exists)
            {
                FileSize = info.Length;
            }
            else
            {
                FileSize = 0;
            }

            // Example: FileSize 750 and MaxFileSize 1000 give 75.0; a MaxFileSize of 0 or -1 gives
            // 0.0.
            MemoryOccupationPercentage = MaxFileSize > 0 ? ((double)FileSize / MaxFileSize) * 100.0 : 0.0;

            OnPropertyChanged(nameof(CanDownload));
            OnPropertyChanged(nameof(SizeExceed));
        }

        public static CommissioningInfo GetCommissioningInfo(CCFileManager ccFile)
        {
            CCBlock data;
            // Returns null for a null manager or a missing (955, 1) block.
            if (ccFile != null && (data = ccFile.GetBlock(955, 1)) != null)
            {
                byte[] content = CompressionHeader.Decompress(data.Data);
                if (content != null && data.Data.Length > 0)
                {
                    return CommissioningInfo.Load(content);
                }
            }

            return null;
        }

        public static LanguageData[] GetLanguagesData(CCFileManager ccFile)
        {
            return GetLanguagesData(ccFile, out uint _);
        }

        /// <summary>
        /// The CRC is computed over each tar entry's content, as the generator does, so a reloaded
        /// file yields the CRCs in its own name. A missing block returns an empty array and the CRC
        /// of no input. A decompression or parse failure returns an empty array and leaves crc at
        /// 0.
        /// </summary>
        public static LanguageData[] GetLanguagesData(CCFileManager ccFile, out uint crc)
        {
            crc = 0;
            Crc32 calculator = new Crc32();

            List<LanguageData> datas = new List<LanguageData>();

            CCBlock block = ccFile.GetBlock(955, 4);

            if (block != null)
            {
                byte[] content = CompressionHeader.Decompress(block.Data);
                if (content == null)
                {
                    return new LanguageData[0];
                }

                try
                {
                    TarArchive archive = new TarArchive(content);

                    foreach (TarFile file in archive.Files)
                    {
                        calculator.Update(file.Content);
                        datas.Add(LanguageData.Load(file.Content));
                    }
                }
                catch (Exception)
                {
                    return new LanguageData[0];
                }
            }

            crc = calculator.Value;
            return datas.ToArray();
        }

        /// <summary>
        /// Same reading as GetLanguagesData for block (955, 2). Entries are loaded through
        /// SecuredData&lt;ProfileData&gt;, and any failure gives an empty array with crc 0.
        /// </summary>
        public static ProfileData[] GetProfilesData(CCFileManager ccFile, out uint crc)
        {
            crc = 0;
            var calculator = new Crc32();

            List<ProfileData> datas = new List<ProfileData>();

            CCBlock block = ccFile.GetBlock(955, 2);

            if (block != null)
            {
                byte[] content = CompressionHeader.Decompress(block.Data);
                if (content == null)
                {
                    return new ProfileData[0];
                }

                try
                {
                    TarArchive archive = new TarArchive(content);

                    foreach (TarFile file in archive.Files)
                    {
                        calculator.Update(file.Content);
                        datas.Add(SecuredData<ProfileData>.Load(file.Content));
                    }
                }
                catch (Exception)
                {
                    return new ProfileData[0];
                }
            }

            crc = calculator.Value;
            return datas.ToArray();
        }
        #endregion
    }
}
