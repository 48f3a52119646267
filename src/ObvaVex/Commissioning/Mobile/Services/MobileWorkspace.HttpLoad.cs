/*
 * Loads a commissioning workspace for HTTP monitoring. It first builds the commissioning info,
 * either from the caller's parameter list or from an ISAI xml file in the memory layout folder. It
 * then ensures the workspace package and narrows and reorders parameters with an optional CSV.
 * After filling in languages and a default profile, it loads the workspace, attaches watches made
 * by the caller's factory, activates the profile and starts HTTP monitoring. Each failure branch
 * calls Close(true) and returns, most after showing an error dialog, and an exception anywhere in
 * the sequence ends the same way. One-shot handlers set FirstMonitoringCompleted when the HTTP or
 * legacy Modbus manager first finishes monitoring.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Pribero.Compiler.DataModel;
using Pribero.Compiler.Helpers;

using CsvHelper;

using ObvaVex.Components.Services;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Http;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.InternalErrors;
using ObvaVex.Targeting;
using ObvaVex.Utils;


namespace ObvaVex.Commissioning.Mobile.Services
{
    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        /// <summary>
        /// A non-empty parametersInfo takes precedence over the ISAI xml, while filterNames is used
        /// only on the xml path, where it sets both which parameters are kept and their order;
        /// createWatch is invoked once for each workspace parameter whose name matches a
        /// ParameterInfo.
        /// </summary>
        private async Task TryLoadWorkspaceAsync(
            string version,
            string oemID,
            string projectGUID,
            string machineCode,
            LanguageData[] metricsLanguages,
            ParameterInfo[] parametersInfo,
            LoadingOperation operation,
            string[] filterNames,
            Func<ParameterInfo, BaseHttpWatch> createWatch
        )
        {
            try
            {
                // The connection is flagged alive before any loading step runs.
                this.IsConnectionAlive = true;

                // Deduplicates each language's values by Name, keeping the first occurrence, so
                // values A, B, A become A, B; a null metricsLanguages stays null and is handled
                // later.
                metricsLanguages = metricsLanguages?.Select(langData =>
                    new LanguageData()
                    {
                        Name = langData.Name,
                        Values = langData.Values.DistinctBy(val => val.Name).ToArray(),
                    }
                ).ToArray();

                ///Sanity check on parameters that must be loaded
                if (parametersInfo != null && parametersInfo.Length > 0)
                {
                    // DistinctBy keeps the first ParameterInfo for each name.
                    parametersInfo = parametersInfo.DistinctBy(param => param.Name).ToArray();
                    // ProjectVersion is assigned before both SetProductPath calls, which read it
                    // to build the shared and personal product paths.
                    this.ProjectVersion = version;
                    this.Paths.SetProductPath(oemID, projectGUID, this.ProjectVersion, machineCode);
                    this.PersonalPaths.SetProductPath(oemID, projectGUID, this.ProjectVersion, machineCode);
                    // Guid.Parse throws on a malformed projectGUID, which lands in the outer catch
                    // and closes the workspace with the generic error.
                    this.CurrentCommissioningInfo = new CommissioningInfo()
                    {
                        Parameters = parametersInfo,
                        Info = new ApplicationInfo() { Guid = Guid.Parse(projectGUID), Version = this.ProjectVersion },
                        Layouts = new[]
                        {
                            new CommissioningLayoutInfo()
                            {
                                // A single layout named "Parameters" lists every deduplicated
                                // parameter in input order.
                                Name = "Parameters",
                                Parameters = parametersInfo.Select(p => new ParameterLayoutInfo() { Name = p.Name } ).ToArray()
                            }
                        }
                    };
                }

                ///Ensure workspace package
                string m2mProfileFilePath = WorkspacePackageProvider.EnsureWorkspacePackage(
                    this.Paths,
                    operation,
                    false,
                    this.GetDeviceIdiom(),
                    this.GetCategoryTargetToDownload(),
                    this.GetCategoriesToDownload(),
                    this.GetLanguagesToDownload(),
                    this.GetEnvironment(),
                    this.GetTenant(),
                    this.GetToken()
                );

                ///Load product manifest
                this.ProductManifest = ProductManifest.Load(this.Paths.ManifestFilePath);
                
                // The manifest is dumped only when verbose mode is explicitly true.
                if ((this.IsVerboseEnabled == true) && (this.ProductManifest != null))
                {
                    this.ShowDebugInfo(this.ProductManifest);
                }

                ///Load isai file
                if (this.CurrentCommissioningInfo == null)
                {
                    ///Try find ISAI xml file in memory layout folder
                    string isaiFilePath = Directory
                        .GetFiles(this.Paths.MemoryLayoutFolder, "*", SearchOption.TopDirectoryOnly)
                        .FirstOrDefault(f => f.ToLower().EndsWith(".xml"));
                        
                    // Reached only when no parameters were passed in. The file chosen is the first
                    // top-level entry whose lowercased name ends in ".xml", in whatever order
                    // Directory.GetFiles returns.
                    if (!String.IsNullOrWhiteSpace(isaiFilePath))
                    {
                        this.CurrentCommissioningInfo = this.LoadCommissioningInfoFromIsaiXml(isaiFilePath, null);

                        if (this.CurrentCommissioningInfo != null)
                        {
                            List<ParameterInfo> parametersMergeList = new List<ParameterInfo>();

                            // Keeps only the xml parameters named in filterNames, in filterNames
                            // order, taking the first match for each name; for filterNames [a, x,
                            // b] with xml parameters a and b, Parameters becomes [a, b].
                            filterNames.ForEach(name =>
                            {
                                ParameterInfo parameter = this.CurrentCommissioningInfo.Parameters.FirstOrDefault(param => param.Name == name);
                                
                                if (parameter != null)
                                {
                                    parametersMergeList.Add(parameter);
                                }
                            });


                            this.CurrentCommissioningInfo.Parameters = parametersMergeList.ToArray();
                            // The layout is built from filterNames itself, so in the example above
                            // it lists [a, x, b], including names that matched no parameter.
                            this.CurrentCommissioningInfo.Layouts = new[]
                            {
                                new CommissioningLayoutInfo()
                                {
                                    Name = "Parameters",
                                    Parameters = filterNames.Select(name => new ParameterLayoutInfo() { Name = name } ).ToArray()
                                }
                            };
                        }
                    }
                }

                // Neither the caller nor the xml produced any info, so the workspace closes
                // without a dialog.
                if (this.CurrentCommissioningInfo == null)
                {
                    await Close(true).ConfigureAwait(false);
                    return;
                }

                // Later steps look parameters up by name, so any blank name aborts the load with a
                // metadata error.
                if (this.CurrentCommissioningInfo.Parameters.Any(p => String.IsNullOrWhiteSpace(p.Name)))
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.GetParametersMetadataError}");
                    this.DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.GetParametersMetadataError, DialogMessageType.Error, DialogButton.Ok));
                    await Close(true).ConfigureAwait(false);
                    return;
                }


                ///Get workspace from isai-infos or from ISAI xml
                WorkspaceData workspaceData = this.TryGetWorkspaceData(this.CurrentCommissioningInfo);

                if (workspaceData == null)
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.DiagnosisInfo}:{ApplicaStrings.UnableToLoadWorkspace}");
                    this.DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Error, DialogButton.Ok));
                    await Close(true).ConfigureAwait(false);
                    return;
                }

                //filter isai
                operation.Title = string.Format(CommissioningStrings.LoadWorkspaceTitle, 2, 2);
                operation.Message = CommissioningStrings.OpeningWorkspace;
                // filter.csv wins over filtro.csv when both exist; if neither exists, the
                // parameter list is left unfiltered.
                string filterCsvFile = new[]
                {
                    PathUtils.Combine(this.GetCurrentUIFolderPath(), "filter.csv"),
                    PathUtils.Combine(this.GetCurrentUIFolderPath(), "filtro.csv"),
                }.FirstOrDefault(path => File.Exists(path));

                if (!string.IsNullOrWhiteSpace(filterCsvFile))
                {
                    using (StreamReader reader = File.OpenText(filterCsvFile))
                    {
                        // The CSV is read with a header row, ';' as the delimiter and the
                        // invariant culture.
                        CsvReader csvReader = new CsvReader(reader, new CsvHelper.Configuration.CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture) { HasHeaderRecord = true, Delimiter = ";" });

                        List<FilterRow> records = csvReader.GetRecords<FilterRow>().ToList();

                        // A parameter is kept only if some row's trimmed Node equals its name and
                        // that row's Exists is exactly "yes". Kept parameters are ordered by the
                        // first row matching their name: rows [B yes, A yes, C no] over parameters
                        // A, B, C give [B, A].
                        workspaceData.Parameters = workspaceData.Parameters
                            .Where(parameter => records.Any(row => AtviseUtilities.GetParameterTrimmedName(row.Node).Equals(parameter.Name) && (row.Exists == "yes")))
                            .OrderBy(p => records.IndexOf(records.First(r => AtviseUtilities.GetParameterTrimmedName(r.Node).Equals(p.Name))))
                            .ToArray();
                    }
                    
                }
                ///Load localization
                List<LanguageData> languages = new List<LanguageData>(workspaceData.Languages);

                // With no workspace languages, the metrics languages are added, skipping any name
                // already present.
                if (languages.Count == 0)
                {
                    foreach(LanguageData metricLanguage in (metricsLanguages ?? new LanguageData[0]))
                    {
                        if (!languages.Any(item => item.Name == metricLanguage.Name))
                        {
                            languages.Add(metricLanguage);
                        }
                    }

                    workspaceData.Languages = languages.ToArray();
                }

                // If still empty, a "default" language is built from the xml's isai_ext entries;
                // when any link in that chain is null, it gets an empty value array instead.
                if ((languages.Count == 0) && Directory.Exists(this.Paths.MemoryLayoutFolder))
                {
                    ///Try find ISAI xml file in memory layout folder
                    string isaiFilePath = Directory
                        .GetFiles(this.Paths.MemoryLayoutFolder, "*", SearchOption.TopDirectoryOnly)
                        .FirstOrDefault(f => f.ToLower().EndsWith(".xml"));

                    if (isaiFilePath != null)
                    {
                        ISAI_section_list isaiSectionList = ISAIHelper.Load(isaiFilePath);
                        languages.Add(new LanguageData()
                        {
                            Name = "default",
                            Values = isaiSectionList ?.isai_ext ?.e ?.Select(e => new LanguageValue(e.n, e.d)) ?.ToArray()
                                ?? new LanguageValue[0]
                        });
                    }
                }

                // Reassigned here so languages added by the xml fallback also reach the workspace
                // data.
                workspaceData.Languages = languages.ToArray();

                ///Load profiles
                List<ProfileData> profiles = new List<ProfileData>(workspaceData.Profiles);

                // Profile zero is the default, so with no saved profiles an unnamed profile
                // holding every remaining parameter is created.
                if (profiles.Count == 0)
                {
                    ///The first profile is the default one, so all parameters must be active inside it
                    profiles.Add(new ProfileData(string.Empty) { Parameters = workspaceData.Parameters });
                }

                workspaceData.Profiles = profiles.ToArray();
                
                ///Load workspace manager
                Errs result = this.LoadWorkspace(workspaceData);

                // Verbose mode shows the detailed error text as a warning; otherwise only the
                // generic error is shown.
                if (result.NotOk())
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.DiagnosisInfo}:{result.ToString()}");
                    if (this.IsVerboseEnabled == true)
                    {
                        this.DialogService.ShowMessage(new DialogMessageSettings(result.ToString(), CommissioningStrings.DiagnosisInfo, DialogMessageType.Warning, DialogButton.Ok));
                    }
                    else
                    {
                        this.DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Error, DialogButton.Ok));
                    }
                    await Close(true).ConfigureAwait(false);
                    return;
                }

                ///Attach watch objects to parameters
                foreach (Parameter parameter in this.Workspace.Parameters)
                {
                    // Watches are matched by parameter name, so a workspace parameter with no
                    // ParameterInfo gets no watch, and a null createWatch leaves every Watch null.
                    ParameterInfo parameterInfo = this.CurrentCommissioningInfo.Parameters.FirstOrDefault(p => p.Name.Equals(parameter.Name));
                    
                    if (parameterInfo != null)
                    {
                        parameter.Watch = createWatch?.Invoke(parameterInfo);
                    }
                }


                ///Load the profile
                string profileLoadErrorMessage = this.SetProfile();

                // SetProfile reports failure through a non-blank message, which is handled the
                // same verbose-or-generic way as a LoadWorkspace error.
                if (!String.IsNullOrWhiteSpace(profileLoadErrorMessage))
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.UnableToLoadWorkspace}:{profileLoadErrorMessage}");
                    if (this.IsVerboseEnabled == true)
                    {
                        this.DialogService.ShowMessage(new DialogMessageSettings(profileLoadErrorMessage, ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning, DialogButton.Ok));
                    }
                    else
                    {
                        this.DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Error, DialogButton.Ok));
                    }
                    await Close(true).ConfigureAwait(false);
                    return;
                }


                ///Register parameters to monitor
                foreach(ProfileParameter parameter in this.ActiveProfile.Parameters.OrderBy(pp => workspaceData.Parameters.IndexOf(workspaceData.Parameters.First(p => p.Name.Equals(pp.Name)))).ToArray())
                {
                    // Profile parameters without a watch are skipped.
                    if (parameter.Watch != null)
                    {
                        parameter.Watch.IsMonitored = true;
                    }
                }


                ///Start monitoring parameters:
                ///since data dispatching and wait operations are not awaited, there isn't the need for an async method,
                ///so this method is called by itself, without awaiting it
                void HttpManager_FirstMonitoringCompleted(object sender, EventArgs eventArgs)
                {
                    // The handler detaches itself after setting the flag, so only the first
                    // completion is recorded.
                    this.FirstMonitoringCompleted = true;
                    this.HttpManager.FirstMonitoringCompleted -= HttpManager_FirstMonitoringCompleted;
                }

                // Subscribing before StartMonitoring ensures a completion raised as monitoring
                // begins is not missed.
                this.HttpManager.FirstMonitoringCompleted += HttpManager_FirstMonitoringCompleted;

                // Load completion is signalled before monitoring starts.
                this.OnLoadCompleted();
                this.HttpManager.StartMonitoring();
            }
            catch (Exception)
            {
                // Any exception in the sequence shows the generic error and closes the workspace;
                // the exception details are not logged.
                this.DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Error, DialogButton.Ok));
                await Close(true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same one-shot pattern as the HTTP handler, applied to the legacy Modbus manager: sets
        /// the flag, then unsubscribes so later completions leave it untouched.
        /// </summary>
        private void LegacyManager_ModbusManager_FirstMonitoringCompleted(object sender, EventArgs eventArgs)
        {
            this.FirstMonitoringCompleted = true;
            this.LegacyManager.ModbusManager.FirstMonitoringCompleted -= LegacyManager_ModbusManager_FirstMonitoringCompleted;
        }
    }
}
