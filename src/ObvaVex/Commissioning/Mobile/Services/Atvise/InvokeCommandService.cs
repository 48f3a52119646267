/*
 * Dispatches screen commands to NFC write, NFC read or an alarm log export, and reports Success
 * once the chosen action returns. The export reads the workspace alarms, loads i18next JSON
 * translations into a static map, builds one AlarmCsv row per alarm and writes the rows as UTF-8
 * CSV to the reports folder. It then opens a mail draft with that file attached. AlarmCsv reads
 * the static translation map while it is built, so the map must be loaded before the rows are
 * created.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ObvaVex.Utils;
using System.Reactive;
using CsvHelper;
using CsvHelper.Configuration;
using System.Collections.Generic;
using ObvaVex.Targeting;
using System.Globalization;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using Newtonsoft.Json;

namespace ObvaVex.Commissioning.Mobile.Services.Atvise
{
    /// <summary>
    /// Service that manages invoke command requests from Atvise screen.
    /// </summary>
    public class InvokeCommandService : BaseInvokeCommandService
    {
        #region Vars used for export alarms log

        /// <summary>
        /// One CSV row per alarm. Both description columns stay null when no translation is found
        /// for the alarm code.
        /// </summary>
        public class AlarmCsv
        {
            public string TimeStamp { get; set; }
            public string Code { get; set; }
            public string CodeDescription { get; set; }
            public string Description { get; set; }

            public AlarmCsv(Alarm alarm, CultureInfo currentCulture)
            {
                Code = alarm.Code.Value;
                // The timestamp uses a fixed sortable format, such as 2000-01-31 13:05:09,
                // whatever the UI culture is.
                TimeStamp = alarm.TimeStamp.ValueUnion.Value.DATE.ToString("yyyy-MM-dd HH:mm:ss");
                // Descriptions come from two separate namespaces, HMI codes and descriptions, and
                // both are looked up with the alarm code as key.
                if (TryGetTranslatedValue("ns.alarms.HMIcodes", Code, currentCulture, out string alarmCodeDescription))
                {
                    CodeDescription = alarmCodeDescription;
                }
                if (TryGetTranslatedValue("ns.alarms.descriptions", Code, currentCulture, out string alarmDescription))
                {
                    Description = alarmDescription;
                }
            } 
        }

        #endregion

        #region Vars

        private readonly WorkspaceDesignerViewModel workspaceDesigner;
        private readonly BaseNFCManager nfcService;

        #endregion
               
        #region Constructor

        /// <summary>
        /// Both dependencies are required, and a null for either one throws ArgumentNullException
        /// before any field is set.
        /// </summary>
        public InvokeCommandService(BaseNFCManager nfcService, WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            if (workspaceDesignerViewModel == null)
                throw new ArgumentNullException(nameof(workspaceDesignerViewModel));

            if (nfcService == null)
                throw new ArgumentNullException(nameof(nfcService));
            
            this.workspaceDesigner = workspaceDesignerViewModel;
            this.nfcService = nfcService;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The response starts as Fail and is only switched to Success after the command's action
        /// returns. An unknown command throws instead of returning a Fail response, so callers see
        /// an exception for it.
        /// </summary>
        protected override InvokeCommandResponse ComposeAtviseResponse(InvokeCommandRequest invokeCommandRequest)
        {
            InvokeCommandResponse invokeCommandResponse = new InvokeCommandResponse()
            {
                result = InvokeCommandResponseResult.Fail
            };

            switch (invokeCommandRequest.command)
            {
                case "nfcWrite":
                    nfcService.WriteRequest();
                    break;

                case "nfcRead":
                    nfcService.ReadRequest();
                    break;

                case "exportAlarmsLog":
                    SendAlarmsLogByMail();
                    break;

                default:
                    throw new ArgumentException("Command " + invokeCommandRequest.command + " not managed");
            }

            invokeCommandResponse.result = InvokeCommandResponseResult.Success;
            return invokeCommandResponse;

        }

        /// <summary>
        /// Builds the CSV, saves it and opens the mail draft in that order. An empty alarm list
        /// returns early, so no file or draft is created.
        /// </summary>
        public void SendAlarmsLogByMail()
        {
            var alarms = workspaceDesigner.GetAlarms();
            if (alarms.Count() == 0)
                return;

            // Translations are reloaded on every export, before any AlarmCsv is built, because the
            // row constructor reads the static map.
            LoaderNfcAppAlarmsTranslations();

            // Rows are sorted by timestamp value, and alarms whose code compares equal to "0" are
            // dropped. Select is lazy, so the AlarmCsv constructors run inside ToCsv.
            var csvRecords = alarms.OrderBy(alarm => alarm.TimeStamp.Value)
                .Where(alarm => alarm.Code.Value.CompareTo("0") != 0)
                .Select(alarm => new AlarmCsv(alarm, CultureInfo.DefaultThreadCurrentUICulture));
            var configuration = CsvUtils.GetDefaultConfiguration();
            configuration.HasHeaderRecord = true;
            var content = csvRecords.ToCsv(configuration);

            var info = workspaceDesigner.Workspace.Info;
            // Name "Plant" and version "3" give a name like
            // "Plant_3_alarms_log_<yyyyMMddHHmm>.csv", so two exports within the same minute share
            // a file name and the second overwrites the first.
            string fileName = info.Name + "_" + info.Version + "_alarms_log_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".csv";
            string fullPath = PathUtils.Combine(workspaceDesigner.PersonalPaths.ReportsFolder, fileName);

            // Save csv to folder path
            Directory.CreateDirectory(workspaceDesigner.PersonalPaths.ReportsFolder);
            // CreateDirectory does nothing when the folder already exists, so the write does not
            // fail for a missing reports folder.
            File.WriteAllText(fullPath, content, System.Text.Encoding.UTF8);

            // Send email with CSV content
            SendAlarmsLogEmail(fullPath, workspaceDesigner.Workspace.Info);
        }

        /// <summary>
        /// Opens a plain-text mail draft for the user instead of sending it, with the CSV as the
        /// only attachment and three empty address arrays.
        /// </summary>
        private void SendAlarmsLogEmail(string logCsvFilePath, ApplicationInfo projectInfo)
        {
            string[] attachmentArray = new string[] { logCsvFilePath };
            IoC.Instance.Resolve<IMailSender>().ShowDraft(
                subject: $"Alarm log {projectInfo.Name} v{projectInfo.Version}",
                body: $"Attached file “{Path.GetFileName(logCsvFilePath)}” contains the export of alarms of application {projectInfo.Name} version {projectInfo.Version}.",
                html: false,
                new string[0],
                new string[0],
                new string[0],
                attachments: attachmentArray);
        }


        #endregion

        #region Export alarms log translations

        /// <summary>
        /// Nested lookup: namespace (the JSON file name without its extension), then the two-letter
        /// language code, then the translation key, then the text. It stays null until a locales
        /// folder is found.
        /// </summary>
        public static Dictionary<string, Dictionary<string, Dictionary<string, string>>> i18NextNamespaceTranslastions;

        /// <summary>
        /// Looks under web_common/locales in the current UI folder. When that folder is missing,
        /// the method returns and leaves whatever map was loaded earlier in place.
        /// </summary>
        public static void LoaderNfcAppAlarmsTranslations()
        {
            var workspaceDesignerViewModel = IoC.Instance.Resolve<WorkspaceDesignerViewModel>();
            var localesFolderPath = PathUtils.Combine(
                workspaceDesignerViewModel.GetCurrentUIFolderPath(),
                "web_common",
                "locales");

            if (!Directory.Exists(localesFolderPath))
                return;

            i18NextNamespaceTranslastions = Loadi18NextTranslationsMap(localesFolderPath);
        }

        /// <summary>
        /// Each subfolder name must be a valid culture name, or GetCultureInfo throws. Folders that
        /// share a two-letter code, such as "en-US" and "en-GB", write to the same entry, and the
        /// last one read wins.
        /// </summary>
        public static Dictionary<string, Dictionary<string, Dictionary<string, string>>> Loadi18NextTranslationsMap(string loadPath)
        {
            var languages = Directory.GetDirectories(loadPath);
            var map = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
            foreach (string folder_path in languages)
            {
                var language = CultureInfo.GetCultureInfo(Path.GetFileName(folder_path));

                foreach (string file_path in Directory.GetFiles(folder_path, "*.json"))
                {
                    var fileName = Path.GetFileNameWithoutExtension(file_path);
                    if (!map.TryGetValue(fileName, out var langMap))
                    {
                        langMap = new Dictionary<string, Dictionary<string, string>>();
                        map.Add(fileName, langMap);
                    }
                    var jsonData = File.ReadAllText(file_path);
                    langMap[language.TwoLetterISOLanguageName] = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
                }
            }
            return map;
        }

        /// <summary>
        /// Lookup order: a missing map or namespace fails. A namespace with exactly one language
        /// uses that language whatever the culture is. Otherwise the culture's two-letter code is
        /// tried, then the optional fallback culture. A hit on a language whose map lacks the key
        /// returns false without trying the fallback.
        /// </summary>
        private static bool TryGetTranslatedValue(string namespaceName, string key, CultureInfo cultureInfo, out string translatedString, CultureInfo cultureInfoFallback = null)
        {
            translatedString = null;

            if (i18NextNamespaceTranslastions == null)
            {
                return false;
            }

            if (!i18NextNamespaceTranslastions.TryGetValue(namespaceName, out var nsMaps))
            {
                return false;
            }

            if (nsMaps.Keys.Count == 1)
            {
                var onlyLangInMap = nsMaps.Keys.First();
                return nsMaps[onlyLangInMap].TryGetValue(key, out translatedString);
            }

            if (nsMaps.TryGetValue(cultureInfo.TwoLetterISOLanguageName, out var maps))
            {
                return maps.TryGetValue(key, out translatedString);
            }

            if (cultureInfoFallback != null && nsMaps.TryGetValue(cultureInfoFallback.TwoLetterISOLanguageName, out var fallbackMaps))
            {
                return fallbackMaps.TryGetValue(key, out translatedString);
            }

            return false;
        }
        #endregion
    }
}
