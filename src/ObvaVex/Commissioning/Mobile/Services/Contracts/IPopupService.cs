/*
 * Awaitable dialog operations for the mobile UI. Several results are nullable, so callers must
 * handle a null return: ConfirmChanges returns bool?, RequestInteger returns int?, and ShowExport
 * returns a nullable tuple of a string, an ExportType and a start/end DateTime pair. ShowProgress
 * and HideProgress are separate calls, and ShowMessageAsync takes a timeout that defaults to 2000
 * milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IPopupService
    {
        Task EditParam(Parameter parameter);
        Task ShowAlarm(AlarmInfoModel alarmInfo);
        Task<bool?> ConfirmChanges(string title, string subtitle1, string subtitle2, IEnumerable<string> elements1, IEnumerable<string> elements2, DialogButton dialogButton);
        Task<(string, ExportType, (DateTime start, DateTime end))?> ShowExport(ExportRequest request);
        Task ShowProgress(LoadingOperation operation);
        Task HideProgress();
        Task<String> RequestInput(DialogInputSettings settings);
        Task<int?> RequestInteger(DialogInputIntegerSettings settings);
        Task<string[]> SelectInput(DialogInputSettings settings);
        Task<DialogResult> ShowMessage(DialogMessageSettings settings);
        Task ShowMessageAsync(DialogMessageSettings settings, int timeoutMilliseconds = 2000);
        Task AcceptMessage(DialogMessageSettings settings);
        Task<List<String>> RequestMultipleInput(String message, String title, List<EntryInputData> entryInputDatas);
    }
}
