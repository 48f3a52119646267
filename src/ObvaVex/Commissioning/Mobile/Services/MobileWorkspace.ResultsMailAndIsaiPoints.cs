/*
 * Exports a results zip and builds export and device-description data for the mobile workspace.
 * SendResultsViaMail asks the export popup for a method, then saves the zip under the application
 * data folder, mails it or hands it to the share dialog. GenerateExcel writes one workbook per
 * logged variable and adds each path to a caller's list. The static helpers turn ISAI section
 * entries (Modbus slave points and log variables) into ParameterLayoutInfo and ParameterInfo
 * objects, with FindExtendedName supplying names from the isai_ext section.
 */
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Pribero.Compiler.DataModel;
using ObvaVex.Targeting;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Components.Services;
using System.Reflection;
using ObvaVex.Utils;
using System.Diagnostics.CodeAnalysis;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Cpco;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using Newtonsoft.Json;
using ObvaVex.Commissioning.Mobile.ViewModels;
using System.Security.Cryptography;
using ParameterInfo = ObvaVex.Targeting.ParameterInfo;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        public async void SendResultsViaMail(string zipFilePath)
        {
            // An empty or null BLE name becomes "no_name", so the mail subject always has a device
            // token.
            string deviceName = !String.IsNullOrEmpty(BleDeviceName) ? BleDeviceName : "no_name";

            (string mailTo, ExportType sendMethod, (DateTime start, DateTime end) filter)? param = await IoC.Instance.Resolve<IPopupService>().ShowExport(new ExportRequest());
            // A null popup result ends the method without exporting. The filter part of the result
            // is not read here.
            if(param != null)
            {
                switch (param.Value.sendMethod)
                {
                    case ExportType.SaveLocally:

                        // Copies go to a fixed "Configuration Exports" folder under the
                        // application data directory. CreateDirectory does nothing if the folder
                        // already exists.
                        string savePath = PathUtils.Combine(CommissioningConstants.ApplicationDataDir, "Configuration Exports");
                        Directory.CreateDirectory(savePath);

                        string savedFilePath = PathUtils.Combine(savePath, Path.GetFileName(zipFilePath));
                        FileUtils.CopySafe(zipFilePath, savedFilePath, true);

                        //check the file existance
                        if (File.Exists(savedFilePath))
                        {
                            // Only the part of the path from "/Android/" onward is shown to the
                            // user. For example ".../0/Android/data/app/files/Configuration
                            // Exports" becomes "/Android/data/app/files/Configuration Exports".
                            // Paths without that segment are shown whole.
                            int indexOfAndroid = savePath.IndexOf("/Android/");

                            if (indexOfAndroid >= 0)
                                savePath = savePath.Substring(indexOfAndroid);

                            IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(String.Format(ApplicaStrings.ExportFileCanBeFoundAt, savePath), ApplicaStrings.OperationComplete, DialogMessageType.Alert));
                        }
                        else
                        {
                            // The existence check after the copy is what decides success here, not
                            // a result from the copy call.
                            IoC.Instance.Resolve<IDialogService>().ShowMessageAsync(new DialogMessageSettings(ApplicaStrings.SavingFailed, DialogMessageType.Alert), 2000);
                        }
                        
                        break;
                    case ExportType.SendEmail:
                        // The registry value may list several recipients separated by commas, and
                        // they are split into an array. The ?. keeps a null value from throwing.
                        RegistryService.TryGetValue("LogExportDefaultMail", out string defaultMail, String.Empty);
                        // Builds the subject from the localized prefix, the device name, the
                        // machine code and the workspace version. The version part is blank when
                        // Workspace.Info is null.
                        string subject = $"{ApplicaStrings.DataExportMailSubject} {deviceName} [{TargetOemInfo.OV_MachineCode} v{Workspace.Info?.Version}]";
                        SendAttachmentsViaMail(subject, new string[] { zipFilePath }, defaultMail?.Split(','));

                        break;
                    case ExportType.ShareWith:
                        {
                            (IoC.Instance.Resolve<IDialogService>() as MobileDialogService).SaveFile(zipFilePath);
                        }
                        break;
                }
            }            
        }

        /// <summary>
        /// The fileName argument is not read: each group overwrites it. The method adds one .xlsx
        /// path to results per distinct VarName in logs.
        /// </summary>
        private void GenerateExcel(List<string> results, string fileName, string deviceName, string date, List<LogItem> logs)
        {
            logs.GroupBy(log => log.VarName)
                .ForEach(group => {
                    // Colons in the date are replaced because they are not allowed in file names
                    // on many file systems. For example "10:15:30" becomes "10.15.30".
                    fileName = deviceName + "_" + TargetOemInfo.OV_MachineCode + "_" + Workspace.Info.Version + "_" + group.Key + "_log_" + date.Replace(":", ".") + ".xlsx";
                    string excelResult = Path.Combine(PersonalPaths.ReportsFolder, fileName);
                    Directory.CreateDirectory(PersonalPaths.ReportsFolder);

                    //group by timestamp
                    var twoWayTable = group.GroupBy(log => log.Date)
                        .OrderBy(timeStampGroup => timeStampGroup.Key)
                        .Select(timestampGroup => new LogsForTimestamp
                        {
                            TimestampString = timestampGroup.FirstOrDefault()?.TimeStampString,
                            AssociatedLogs = timestampGroup.OrderBy(log => log.VarName).ToList()
                        }).ToList();

                    // Column metadata comes from the earliest timestamp row only. Each entry maps
                    // a variable name to its label, with the unit added in brackets when there is
                    // one. For example, label "Pressure" with symbol "bar" gives "Pressure [bar]".
                    Dictionary<string, string> metadata = twoWayTable.FirstOrDefault()?.AssociatedLogs?.Select(l => new { Name = l.VarName, Description = l.Label, UomSymbol = l.UomSymbol })
                            .ToDictionary(l => l.Name, l => String.IsNullOrWhiteSpace(l.UomSymbol) ? l.Description : l.Description + " [" + l.UomSymbol + "]");

                    //Export var sheet
                    ExcelUtils.WriteTwoWayTable(excelResult, twoWayTable, metadata);
                    results.Add(excelResult);
                });
        }

        private static string FindExtendedName(ISAI_section_list tmpResult, string varId)
        {
            // Returns null when there is no isai_ext section or no entry matching varId, so the
            // layouts and parameters built below can end up with a null Name.
            return tmpResult.isai_ext?.e?.FirstOrDefault(e => e.varId == varId)?.n;
        }

        private static ParameterLayoutInfo GetModbusPointLayout(ISAI_section_list tmpResult, ISAI_ModbusSlavePointT point, int devEndianness)
        {
            ParameterLayoutInfo layout = new ParameterLayoutInfo();
            // varType is null when the variable is missing from isai_main. Then isScaled below is
            // false and no Factor is set.
            ISAI_VarTypeT? varType = tmpResult.isai_main?.Items?.FirstOrDefault(item => item.id == point.varId)?.type;

            bool isSingleWordPoint = point.type == ISAI_PointModbusTypeT.Coil
                || point.type == ISAI_PointModbusTypeT.DiscreteInput
                || point.type == ISAI_PointModbusTypeT.HoldingRegister
                || point.type == ISAI_PointModbusTypeT.InputRegister;
            // An explicit endianness on the point wins. Otherwise the coil, discrete input and
            // plain register types use 0, and the two-word types use the device endianness passed
            // in.
            layout.Endianness = (Endianness)(point.endSpecified ? (int)point.end : isSingleWordPoint ? 0 : devEndianness);

            // Only Real and LReal variables on plain 16-bit holding or input registers get a
            // Factor of 0.1.
            bool isScaled = varType == ISAI_VarTypeT.Real || varType == ISAI_VarTypeT.LReal;
            switch (point.type)
            {
                case ISAI_PointModbusTypeT.Coil:
                    layout.Kind = 0;
                    break;
                case ISAI_PointModbusTypeT.DiscreteInput:
                    layout.Kind = 1;
                    break;
                case ISAI_PointModbusTypeT.HoldingRegister:
                    layout.Kind = 2;
                    if (isScaled)
                        layout.Factor = 0.1f;
                    break;
                case ISAI_PointModbusTypeT.InputRegister:
                    layout.Kind = 3;
                    if (isScaled)
                        layout.Factor = 0.1f;
                    break;
                // Int and Float register variants share Kind with the plain register of the same
                // table, but span two registers (Dimension 2).
                case ISAI_PointModbusTypeT.HoldingRegisterInt:
                case ISAI_PointModbusTypeT.HoldingRegisterFloat:
                    layout.Kind = 2;
                    layout.Dimension = 2;
                    break;
                case ISAI_PointModbusTypeT.InputRegisterInt:
                case ISAI_PointModbusTypeT.InputRegisterFloat:
                    layout.Kind = 3;
                    layout.Dimension = 2;
                    break;
            }

            // Unlike GetLogVarLayout, the address is parsed strictly, so a missing or non-numeric
            // addr throws instead of falling back to 0.
            layout.Offset = uint.Parse(point.addr);
            layout.Name = FindExtendedName(tmpResult, point.varId);
            return layout;
        }

        private static ParameterLayoutInfo GetLogVarLayout(ISAI_section_list tmpResult, ISAI_LogVarT logVar)
        {
            // An offset or bit that is missing or can't be parsed becomes 0 rather than failing.
            ParameterLayoutInfo layout = new ParameterLayoutInfo
            {
                Offset = uint.TryParse(logVar.o, out uint offset) ? offset : 0,
                Bit = uint.TryParse(logVar.b, out uint bit) ? bit : 0
            };
            layout.Name = FindExtendedName(tmpResult, logVar.varId);
            return layout;
        }

        private static ParameterInfo GetModbusPointParameter(ISAI_section_list tmpResult, ApplicaOptionalSection applicaOptionalSection, ISAI_ModbusSlavePointT point)
        {
            ISAI_MainFileItemT mainItem = tmpResult.isai_main?.Items?.FirstOrDefault(item => item.id == point.varId);

            ParameterInfo parameter = new ParameterInfo
            {
                DataKind = CpcoUtils.GetVarType(mainItem?.type ?? default(ISAI_VarTypeT)),
                ReadOnly = point.w == default(ISAI_PointWriteT),
                Attributes = 512u
            };
            parameter.Name = FindExtendedName(tmpResult, point.varId);

            // A missing optional section falls back to zone 0. When the zone's table has a
            // conversion for the variable's unit, the converted unit is stored. Otherwise the raw
            // unit is stored.
            int zone = applicaOptionalSection?.UnityOfMeasurement ?? 0;
            if (ISAIConversionService.Zones.TryGetValue((ISAI_UoMZoneIndexT)zone, out var zoneConversions)
                && zoneConversions.TryGetValue(mainItem?.uom ?? ISAI_VarUoMT.None, out ISAI_UoMConvItem conversion))
            {
                parameter.ISAI_UoM = (int)conversion.To.Value;
            }
            else
            {
                parameter.ISAI_UoM = (int)(mainItem?.uom ?? ISAI_VarUoMT.None);
            }

            // The 16384 bit is added to the base 512 attributes when any alarm in isai_alm has an
            // actId equal to this point's varId.
            if (tmpResult.isai_alm?.Items?.FirstOrDefault(alarm => alarm.actId == point.varId) != null)
                parameter.Attributes |= 16384u;

            CFieldVariable cfieldVar = tmpResult.cfield?.vars.v.FirstOrDefault(variable => variable.id == point.varId);
            if (cfieldVar != null)
            {
                List<string> categories = new List<string>();
                // Category ids that have no matching category produce a null entry. string.Join
                // turns that into an empty item between commas.
                cfieldVar.cat?.ForEach(categoryVar => categories.Add(tmpResult.cfield?.cats?.cat?.FirstOrDefault(cat => cat.id == categoryVar.id)?.n));

                // Min and Max use the first source that is present, in this order: a literal
                // value, the extended name of another variable, or an IEEE hex string decoded to a
                // float. The float is formatted with the current culture.
                if (!string.IsNullOrWhiteSpace(cfieldVar.minV))
                    parameter.Min = cfieldVar.minV;
                else if (!string.IsNullOrWhiteSpace(cfieldVar.minId))
                    parameter.Min = FindExtendedName(tmpResult, cfieldVar.minId);
                else if (!string.IsNullOrWhiteSpace(cfieldVar.minVIEEE))
                    parameter.Min = BitConverter.ToSingle(hexStringToByteArray(cfieldVar.minVIEEE), 0).ToString();

                if (!string.IsNullOrWhiteSpace(cfieldVar.maxV))
                    parameter.Max = cfieldVar.maxV;
                else if (!string.IsNullOrWhiteSpace(cfieldVar.maxId))
                    parameter.Max = FindExtendedName(tmpResult, cfieldVar.maxId);
                else if (!string.IsNullOrWhiteSpace(cfieldVar.maxVIEEE))
                    parameter.Max = BitConverter.ToSingle(hexStringToByteArray(cfieldVar.maxVIEEE), 0).ToString();

                parameter.TagsString = string.Join(",", categories);
            }

            return parameter;
        }
    }
}
