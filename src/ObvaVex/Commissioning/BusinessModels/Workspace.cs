/*
 * Holds a commissioning workspace: the parameters managed by the base class plus configurations,
 * languages, profiles, alarms, active alarms, layouts and Modbus command info. Load builds it from
 * a WorkspaceData with IsLoading set, so none of the Add calls mark it modified. Save(), which
 * Save(filePath) also calls, returns a snapshot and clears IsModified. Every parameter keeps
 * per-profile and per-language entry lists whose positions mirror the Profiles and Languages
 * collections, so every add or remove changes the same index in both. Modified events from child
 * configurations, languages and profiles all go to OnModified, which sets IsModified and with it
 * the Title.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using ObvaVex.Components.Collections;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.InternalErrors;
using ObvaVex.Targeting;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Parameters are stored and looked up by the ParametersManager base class; this class keeps
    /// the profile and language lists of each parameter in step with the workspace.
    /// </summary>
    public class Workspace : ParametersManager<Parameter>
    {
        public Workspace()
        {

        } 

        public enum SaveTypes
        {
            LeaveUnchanged,
            Encrypted,
            Unencryptes,
            /// <summary>
            /// The alias has the same value as Unencryptes, so either name reaches the same case in
            /// Save's switch.
            /// </summary>
            Unencrypted = Unencryptes
        }

        /// <summary>
        /// Set only by Load from the data's LoadedUnencrypted flag and read by Save when the save
        /// type is LeaveUnchanged.
        /// </summary>
        private bool unencrypted = false;
        public bool Unencrypted { get { return unencrypted; } }

        /// <summary>
        /// Empty, not null, when no workspace is open.
        /// </summary>
        public string Version { get { return Info?.Version ?? String.Empty; } }

        private ApplicationInfo info;
        public ApplicationInfo Info
        {
            get { return info; }
            set
            {
                // IsOpen and Version are both computed from info, so their change notifications
                // are raised only when info actually changes.
                if (SetProperty(ref info, value))
                {
                    OnPropertyChanged(nameof(IsOpen));
                    OnPropertyChanged(nameof(Version));
                }
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            // Title shows the name, so it is refreshed too.
            set { if (SetProperty<string>(ref name, value)) OnPropertyChanged(nameof(Title)); }
        }

        public ConcurrentObservableCollection<Configuration> Configurations { get; } 
            = new ConcurrentObservableCollection<Configuration>();

        public bool IsOpen { get { return info != null; } }

        private readonly ConcurrentObservableCollection<Language> languages = new ConcurrentObservableCollection<Language>();
        public ConcurrentObservableCollection<Language> Languages { get { return languages; } }

        /// <summary>
        /// Null until LoadLayouts runs and again after Unload.
        /// </summary>
        public CommissioningLayoutInfo[] Layouts { get; private set; }
        public ModbusCommandsInfo ModbusCommandsInfo { get; private set; }

        private readonly ConcurrentObservableCollection<Profile> profiles = new ConcurrentObservableCollection<Profile>();
        public ConcurrentObservableCollection<Profile> Profiles { get { return profiles; } }

        private readonly IList<string> alarms = new ConcurrentObservableCollection<string>();
        public IList<string> Alarms { get { return alarms; } }

        private readonly ObservableCollection<AlarmActive> alarmsActive = new ObservableCollection<AlarmActive>();
        public IList<AlarmActive> AlarmsActive { get { return alarmsActive; } }

        private bool isLoading;
        /// <summary>
        /// While true, OnModified leaves IsModified alone, so building the workspace in Load does
        /// not count as an edit.
        /// </summary>
        public bool IsLoading { get { return isLoading; } private set { SetProperty(ref isLoading, value); } }

        private bool isModified;
        public bool IsModified
        {
            get { return isModified; }
            private set { if (SetProperty(ref isModified, value)) OnPropertyChanged(nameof(Title)); }
        }

        /// <summary>
        /// For Name "A" with the workspace open and modified, the result is the Commissioning
        /// resource string followed by " - A *"; when closed it is the resource string alone.
        /// </summary>
        public string Title
        {
            get
            {
                var sb = new StringBuilder(Resources.CommissioningStrings.Commissioning);
                if (IsOpen) sb.Append(" - ").Append(Name);
                if (IsModified) sb.Append(" *");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Inserts before the first item whose name sorts after the new one, or appends if none
        /// does, so an ordered list stays ordered. With B, D, adding C gives index 1 and B, C, D. A
        /// duplicate name compares as 0, so it lands after the existing one.
        /// </summary>
        public void AddConfiguration(Configuration configuration)
        {
            int index = Configurations.IndexOf(item => String.Compare(configuration.Name, item.Name) < 0);
            if(index != -1) Configurations.Insert(index, configuration);
            else Configurations.Add(configuration);
            configuration.Modified += OnChildModified;
            OnModified();
        }

        public void AddLanguage(Language language)
        {
            // An index of -1 becomes Count so that one index can be used both for the language
            // list and for each parameter's Languages list.
            int index = languages.IndexOf(item => String.Compare(language.Name, item.Name) < 0);
            if (index == -1) index = languages.Count;
            // The parameter entries are inserted at the same position the language is about to
            // take, keeping each parameter's Languages aligned with the workspace's Languages.
            foreach (var parameter in Parameters)
            {
                parameter.Languages.Insert(index, new ParameterLanguage(parameter, language));
            }
            languages.Insert(index, language);
            language.Modified += OnChildModified;
            // Text edits in the language are copied to the matching ParameterLanguage by
            // OnLanguageValueChanged.
            language.ValueChanged += OnLanguageValueChanged;
            OnModified();
        }

        public void AddProfile(Profile profile)
        {
            // Same ordering as AddLanguage; each parameter's Profiles list gets an entry at the
            // index the profile will occupy.
            int index = profiles.IndexOf(item => String.Compare(profile.Name, item.Name) < 0);
            if (index == -1) index = profiles.Count;
            foreach (var parameter in Parameters)
            {
                parameter.Profiles.Insert(index, new ParameterProfile(parameter, profile));
            }
            profiles.Insert(index, profile);
            profile.Modified += OnChildModified;
            OnModified();
        }

        public void AddAlarm(string alarm)
        {
            // Keeps alarm names in order by the same insert-before-first-greater rule as
            // AddConfiguration.
            int index = alarms.IndexOf(item => String.Compare(alarm, item) < 0);
            if (index != -1) alarms.Insert(index, alarm);
            else alarms.Add(alarm);
            OnModified();
        }

        public void AddAlarmActive(AlarmActive alarmActive)
        {
            // Active alarms are ordered by Name with the same insert-before-first-greater rule.
            int index = alarmsActive.IndexOf(item => String.Compare(alarmActive.Name, item.Name) < 0);
            if (index != -1) alarmsActive.Insert(index, new AlarmActive { Name = alarmActive.Name, Code = alarmActive.Code });
            else alarmsActive.Add(alarmActive);
            OnModified();
        }

        public ConfigurationData ExportConfiguration(Configuration configuration)
        {
            return configuration.Save();
        }

        /// <summary>
        /// Enriches the profile's saved data with the workspace's ApplicationInfo and, for each
        /// parameter still known to the workspace, its legacy attributes, its attributes after
        /// system ones are filtered out, and its tag names joined with commas (tags A and B give
        /// "A,B"). Names the workspace no longer has are left unchanged.
        /// </summary>
        public ProfileData ExportProfile(Profile profile)
        {
            var data = profile.Save();
            data.Info = Info;
            // add attribute to output paramters
            foreach (var paramerterData in data.Parameters)
            {
               var parameter = GetParameter(paramerterData.Name); 
               if (parameter != null)
               {
                    paramerterData.LegacyAttributes = parameter.LegacyAttributes.ToArray();
                    paramerterData.Attributes = WorkspaceConverter.FilterSystemAttributes(parameter.Attributes);
                    paramerterData.TagsString = String.Join($"{','}", parameter.Tags.Select(item => item.Name).ToArray());
               }
            }
            // convert legacy UI profiles into default profiles
            if (data.Type == ProfileType.UI)
            {
                data.Type = ProfileType.Default;
                data.Parameters.ForEach(p => p.Visibility = String.Empty);
            }
            return data;
        }

        public bool ImportProfile(Profile profile)
        {
            // Parameter names the workspace does not have are removed from the profile before it
            // is added, so each of its entries matches a workspace parameter.
            var notExisting = profile.Parameters.Select(p => p.Name).Where(n => Parameters.FirstOrDefault(p => p.Name == n) == null);
            foreach (var name in notExisting) profile.RemoveParameter(name);
            AddProfile(profile);
            return true;
        }

        /// <summary>
        /// Same import as the two-argument overload, with the count discarded.
        /// </summary>
        public bool ImportLanguage(Language language)
        {
            return ImportLanguage(language, out var count);
        }

        /// <summary>
        /// Values for unknown parameters are dropped first. A new language counts all its remaining
        /// values; for an existing one only values whose text differs are written and counted.
        /// Existing X="a", Y="b" imported with X="a", Y="c" changes Y only and gives 1.
        /// </summary>
        public bool ImportLanguage(Language language, out int nrItemsImported)
        {
            nrItemsImported = 0;

            var notExisting = language.Values.Select(v => v.Name).Where(n => Parameters.FirstOrDefault(p => p.Name == n) == null).ToList();
            foreach (var name in notExisting) language.RemoveValue(name);
            var existingLanguage = GetLanguage(language.Name);
            if (existingLanguage == null)
            {
                AddLanguage(language);
                nrItemsImported += language.Values.Count();
            }
            else
            {
                foreach (var langValue in language.Values)
                {
                    if (existingLanguage.GetValue(langValue.Name) != langValue.Text)
                    {
                        existingLanguage.SetValue(langValue.Name, langValue.Text);
                        nrItemsImported += 1;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Exact, case-sensitive name match; null when there is none.
        /// </summary>
        public Configuration GetConfiguration(string name)
        {
            return Configurations.FirstOrDefault(item => item.Name == name);
        }

        public Language GetLanguage(string name)
        {
            return Languages.FirstOrDefault(item => item.Name == name);
        }

        public CommissioningLayoutInfo GetLayout(string name)
        {
            return Layouts.FirstOrDefault(item => item.Name == name);
        }

        public Profile GetProfile(string name)
        {
            return Profiles.FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// Order matters: parameters first, so AddProfile and AddLanguage can insert an entry in
        /// each of them; limits after all parameters, so a Min or Max that names another parameter
        /// can be found. Each error return resets IsLoading first.
        /// </summary>
        public Errs Load(WorkspaceData workspaceData)
        {
            IsLoading = true;
            Info = workspaceData.Info;
            Name = workspaceData.Name;
            foreach (var parameterData in workspaceData.Parameters)
            {
                var parameter = new Parameter(parameterData);
                if (!AddParameter(parameter))
                {
                    IsLoading = false;
                    return Errs.ErrPrInvalidWorkspaceData;
                }
            }
            // add Min and Max parameters to workspace
            foreach (var parameterData in workspaceData.Parameters) SetParameterLimits(parameterData);

            foreach (var profileData in workspaceData.Profiles) AddProfile(new Profile(profileData, this));
            foreach (var configurationData in workspaceData.Configurations) AddConfiguration(new Configuration(configurationData, this));
            foreach (var langData in workspaceData.Languages)
            {
                var language = Language.Parse(langData);
                // A language that Language.Parse cannot read stops the load with
                // ErrInvalidPRjData.
                if (language == null) { IsLoading = false; return Errs.ErrInvalidPRjData; }
                AddLanguage(language);
            }
            foreach (var alarmData in workspaceData.Alarms) AddAlarm(alarmData.Name);
            foreach (var alarmActiveData in workspaceData.AlarmsActive) AddAlarmActive(new AlarmActive { Name = alarmActiveData.Name, Code = alarmActiveData.Code });
            LoadLayouts(workspaceData.Layouts);
            ModbusCommandsInfo = workspaceData.ModbusCommandsInfo;
            // Remembered so that a later Save with LeaveUnchanged writes the file in the format it
            // was read in.
            unencrypted = workspaceData.LoadedUnencrypted;
            IsLoading = false;
            return Errs.ErrNone;
        }

        /// <summary>
        /// Builds a case-insensitive map from parameter name to the names of the layouts listing
        /// it, then sets each parameter's Channels to that list. Layouts L1 {p, q} and L2 {P} give
        /// p the channels [L1, L2]. Parameters that no layout lists keep their previous Channels.
        /// </summary>
        public void LoadLayouts(CommissioningLayoutInfo[] layoutsInfo)
        {
            var layouts = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var layout in layoutsInfo)
            {
                foreach (var parameter in layout.Parameters)
                {
                    if (!layouts.TryGetValue(parameter.Name, out var list))
                    {
                        list = new List<string>();
                        layouts.Add(parameter.Name, list);
                    }
                    list.Add(layout.Name);
                }
            }
            foreach (var parameter in Parameters)
            {
                if (layouts.TryGetValue(parameter.Name, out var channels))
                {
                    parameter.Channels = channels.ToArray();
                }
            }
            Layouts = layoutsInfo;
            // During Load this does not set IsModified, because IsLoading is still true.
            OnModified();
        }

        /// <summary>
        /// Returns null on a match, or the resource message for the first mismatch, checked in the
        /// order Guid, Version, Crc. With skipVersionCheck only the Guid is compared; the CRC check
        /// is skipped as well.
        /// </summary>
        public string Match(ApplicationInfo other, bool skipVersionCheck = false)
        {
            if (!Info.Guid.Equals(other.Guid))
                return Resources.CommissioningStrings.ApplicationDoesNotMatchWithWorkspace;
            if (skipVersionCheck)
                return null;
            if (!Info.Version.Equals(other.Version))
                return Resources.CommissioningStrings.ApplicationVersionDoesNotMatchWorkspaceVersion;
            if (!Info.Crc.Equals(other.Crc))
                return Resources.CommissioningStrings.ApplicationCommissioningDataDoesNotMatchWorkspace;
            return null;
        }

        /// <summary>
        /// Names are matched exactly, so names matching no parameter produce an empty array, which
        /// the other overload ignores.
        /// </summary>
        public void UpdateParametersAttribute(ParameterAttributes attribute, params string[] names)
        {
            var parameters = Parameters.Where(item => names.Contains(item.Name)).ToArray();

            UpdateParametersAttribute(attribute, parameters);
        }

        /// <summary>
        /// Makes the attribute exclusive: the given parameters gain it and every other workspace
        /// parameter loses it. An empty array changes nothing and does not mark the workspace
        /// modified.
        /// </summary>
        public void UpdateParametersAttribute(ParameterAttributes attribute, params Parameter[] parameters)
        {
            if (parameters.Length == 0) return;
            foreach (var parameter in Parameters)
            {
                if (parameters.Contains(parameter)) parameter.AddAttribute(attribute);
                else parameter.RemoveAttribute(attribute);
            }
            OnModified();
        }

        public void RemoveAlarm(string alarm)
        {
            if (alarms.Remove(alarm)) OnModified();
        }

        public void RemoveAlarmActive(AlarmActive alarmActive)
        {
            if (alarmsActive.Remove(alarmActive)) OnModified();
        }

        public void RemoveConfiguration(Configuration configuration)
        {
            configuration.Modified -= OnChildModified;
            Configurations.Remove(configuration);
            OnModified();
        }

        /// <summary>
        /// Handlers are removed before the lookup. The index is read before removal so the same
        /// position can be cut from each parameter's Languages list; an unknown language returns
        /// without marking the workspace modified.
        /// </summary>
        public void RemoveLanguage(Language language)
        {
            language.Modified -= OnChildModified;
            language.ValueChanged -= OnLanguageValueChanged;
            var index = languages.IndexOf(language);
            if (index == -1) return;
            languages.Remove(language);
            foreach (var parameter in Parameters)
                parameter.Languages.RemoveAt(index);
            OnModified();
        }

        /// <summary>
        /// Mirrors RemoveLanguage for profiles and each parameter's Profiles list.
        /// </summary>
        public void RemoveProfile(Profile profile)
        {
            profile.Modified -= OnChildModified;
            var index = profiles.IndexOf(profile);
            if (index == -1) return;
            profiles.Remove(profile);
            foreach (var parameter in Parameters)
                parameter.Profiles.RemoveAt(index);
            OnModified();
        }

        /// <summary>
        /// IsModified is cleared by Save() before the file is written, so it stays cleared even if
        /// data.Save fails.
        /// </summary>
        public void Save(string filePath, SaveTypes saveType = SaveTypes.LeaveUnchanged)
        {
            var data = Save();
            bool encrypt = true;
            switch (saveType)
            {
                case SaveTypes.LeaveUnchanged:
                    // Keeps the encryption state the workspace was loaded with.
                    encrypt = !unencrypted;
                    break;
                case SaveTypes.Encrypted:
                    encrypt = true;
                    break;
                case SaveTypes.Unencryptes:
                    encrypt = false;
                    break;
                default:
                    break;
            }
            data.Save(filePath, encrypt);
        }

        /// <summary>
        /// Languages, parameters, profiles, alarms and active alarms are sorted case-insensitively
        /// by name; configurations keep their collection order.
        /// </summary>
        public WorkspaceData Save()
        {
            var workspaceData = new WorkspaceData
            {
                Configurations = Configurations.Select(item => item.Save()).ToArray(),
                Info = Info,
                Languages = Languages.Select(item => item.Save()).OrderBy(item => item.Name, StringComparer.OrdinalIgnoreCase).ToArray(),
                Layouts = Layouts,
                Name = Name,
                Parameters = Parameters.Select(item => item.Save()).OrderBy(item => item.Name, StringComparer.OrdinalIgnoreCase).ToArray(),
                Profiles = Profiles.Select(item => item.Save()).OrderBy(item => item.Name, StringComparer.OrdinalIgnoreCase).ToArray(),
                Alarms = Alarms.Select(item => new AlarmData (item)).OrderBy(item => item.Name, StringComparer.OrdinalIgnoreCase).ToArray(),
                AlarmsActive = AlarmsActive.Select(item => item.Save()).OrderBy(item => item.Name, StringComparer.OrdinalIgnoreCase).ToArray(),
                ModbusCommandsInfo = ModbusCommandsInfo };
            IsModified = false;
            return workspaceData;
        }

        /// <summary>
        /// Setting Info to null raises IsOpen and Version notifications.
        /// </summary>
        public void Unload()
        {
            alarms.Clear();
            alarmsActive.Clear();
            profiles.Clear();
            Configurations.Clear();
            languages.Clear();
            ClearParameters();
            Layouts = null;
            IsModified = false;
            Info = null;
            Name = null;
        }


        /// <summary>
        /// A newly accepted parameter gets one entry per existing profile and language, appended in
        /// collection order so its lists line up by index with Profiles and Languages.
        /// </summary>
        public override bool AddParameter(Parameter parameter)
        {
            if (base.AddParameter(parameter))
            {
                foreach (var profile in Profiles)
                {
                    parameter.Profiles.Add(new ParameterProfile(parameter, profile));
                }
                foreach (var language in Languages)
                {
                    parameter.Languages.Add(new ParameterLanguage(parameter, language));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every mutation reports through here; changes are ignored while loading.
        /// </summary>
        protected override void OnModified()
        {
            if (!IsLoading) IsModified = true;
        }

        /// <summary>
        /// Min and Max hold either the name of another parameter or a literal value. When no
        /// parameter has that name, an unnamed parameter with the same data kind and units is
        /// built, given the parsed value and marked unmodified. The parameter named by
        /// parameterData.Name must already exist, since the result is used without a null check.
        /// </summary>
        public void SetParameterLimits(ParameterData parameterData)
        {
            if (!parameterData.HasLimits) return;
            var min = GetParameter(parameterData.Min);
            var max = GetParameter(parameterData.Max);
            if (min == null)
            {
                min = new Parameter(new ParameterData()
                {
                    Name = null,
                    DataKind = parameterData.DataKind,
                    UoM = parameterData.UoM,
                    ISAI_UoM = parameterData.ISAI_UoM,
                    UomSymbol = parameterData.UomSymbol
                });
                min.ValueUnion = Parameter.ParseValue(parameterData.Min, parameterData.DataKind);
                min.IsModified = false;
            }
            if (max == null)
            {
                max = new Parameter(new ParameterData()
                {
                    Name = null,
                    DataKind = parameterData.DataKind,
                    UoM = parameterData.UoM,
                    ISAI_UoM = parameterData.ISAI_UoM,
                    UomSymbol = parameterData.UomSymbol
                });
                max.ValueUnion = Parameter.ParseValue(parameterData.Max, parameterData.DataKind);
                max.IsModified = false;
            }
            var parameter = GetParameter(parameterData.Name);
            parameter.Min = min;
            parameter.Max = max;
        }

        /// <summary>
        /// Passes the change to workspace parameters and to the parameter copies inside every
        /// configuration and profile.
        /// </summary>
        public void OnConversionZoneChanged()
        {
            foreach (var parameter in Parameters) parameter.OnConversionZoneChanged();
            foreach (var configuration in Configurations)
                foreach (var parameter in configuration.Parameters) parameter.OnConversionZoneChanged();
            foreach (var profile in Profiles)
                foreach (var parameter in profile.Parameters) parameter.OnConversionZoneChanged();
        }

        private void OnChildModified(object sender, EventArgs e)
        {
            OnModified();
        }

        /// <summary>
        /// The language's position in the languages list selects the matching ParameterLanguage of
        /// the named parameter, relying on the index alignment kept by AddLanguage and
        /// RemoveLanguage.
        /// </summary>
        private void OnLanguageValueChanged(object sender, LanguageValue e)
        {
            Language language = ((Language) sender);
            var parameter = GetParameter(e.Name).Languages[languages.IndexOf(language)];
            if(parameter != null) parameter.Text = e.Text;
        }
    }
}
