/*
 * The app's popups: each dialog is a popup page bound to its dialog view model, pushed modally on the main page.
 * A method that answers waits, off the main thread, for the popup's buttons to set the view model's wait handle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.UI.Popups;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.Mobile.UI.Services
{
    public class PopupService : IPopupService
    {
        /// <summary>
        /// The progress popup shown, if any
        /// </summary>
        private ProgressPopup progressPopup;

        public Task EditParam(Parameter parameter)
        {
            var viewModel = new CustomParameterDialogViewModel(parameter, new ManualResetEvent(false));
            return ShowAndWait(new ParameterPopup(viewModel), viewModel.ManualResetEvent, () => true);
        }

        public Task ShowAlarm(AlarmInfoModel alarmInfo)
        {
            var viewModel = new AlarmInfoDialogViewModel(alarmInfo, new ManualResetEvent(false));
            return ShowAndWait(new AlarmInfoPopup(viewModel), viewModel.ManualResetEvent, () => true);
        }

        public Task<bool?> ConfirmChanges(string title, string subtitle1, string subtitle2, IEnumerable<string> elements1, IEnumerable<string> elements2, DialogButton dialogButton)
        {
            var viewModel = new ConfirmChangesDialogViewModel(title, subtitle1, subtitle2, elements1, elements2, dialogButton, new ManualResetEvent(false));
            return ShowAndWait(new ConfirmChangesPopup(viewModel), viewModel.ManualResetEvent, () => viewModel.Result);
        }

        public async Task<(string, ExportType, (DateTime start, DateTime end))?> ShowExport(ExportRequest request)
        {
            var viewModel = new ExportDialogViewModel(request, new ManualResetEvent(false));
            return await ShowAndWait(new ExportPopup(viewModel), viewModel.ManualResetEvent, () => viewModel.Result);
        }

        public Task ShowProgress(LoadingOperation operation)
        {
            HideProgress();
            progressPopup = new ProgressPopup(new ProgressDialogViewModel(operation));
            progressPopup.Show();
            return Task.CompletedTask;
        }

        public Task HideProgress()
        {
            progressPopup?.Hide();
            progressPopup = null;
            return Task.CompletedTask;
        }

        public Task<string> RequestInput(DialogInputSettings settings)
        {
            var viewModel = new RequestInputDialogViewModel(settings, new ManualResetEvent(false));
            return ShowAndWait(new InputPopup(viewModel), viewModel.ManualResetEvent, () => viewModel.Result);
        }

        public Task<int?> RequestInteger(DialogInputIntegerSettings settings)
        {
            var viewModel = new RequestIntegerDialogViewModel(settings, new ManualResetEvent(false));
            return ShowAndWait(new IntegerPopup(viewModel), viewModel.ManualResetEvent, () => viewModel.Result);
        }

        public Task<string[]> SelectInput(DialogInputSettings settings)
        {
            var viewModel = new SelectInputDialogViewModel(settings, new ManualResetEvent(false));
            return ShowAndWait(new SelectPopup(viewModel), viewModel.ManualResetEvent, () => viewModel.Result);
        }

        public Task<DialogResult> ShowMessage(DialogMessageSettings settings)
        {
            // A yes/no question is answered with Yes or No, whatever its buttons
            if (settings.Type == DialogMessageType.YESNO)
                settings.Buttons = DialogButton.YesNo;
            var viewModel = new ShowMessageViewModel(settings, new ManualResetEvent(false));
            // The same button sets as ShowMessageViewModel's texts: Yes/No, OK/Cancel, or OK alone
            bool yesNo = settings.Buttons == DialogButton.YesNo || settings.Buttons == DialogButton.YesNoNeutral || settings.Buttons == DialogButton.YesNoCancel;
            var popup = new MessagePopup(viewModel, yesNo ? DialogResult.Yes : DialogResult.OK, yesNo ? DialogResult.No : DialogResult.Cancel);
            return ShowAndWait(popup, viewModel.ManualResetEvent, () => viewModel.Result);
        }

        public async Task ShowMessageAsync(DialogMessageSettings settings, int timeoutMilliseconds = 2000)
        {
            var popup = new MessageAsyncPopup(new ShowMessageAsyncViewModel(settings));
            popup.Show();
            await Task.Delay(timeoutMilliseconds);
            popup.Close();
        }

        public Task AcceptMessage(DialogMessageSettings settings) => ShowMessage(settings);

        public Task<List<string>> RequestMultipleInput(string message, string title, List<EntryInputData> entryInputDatas)
        {
            var viewModel = new RequestMultipleInputViewModel(message, title, entryInputDatas, new ManualResetEvent(false));
            return ShowAndWait(new MultipleInputPopup(viewModel), viewModel.ManualResetEvent, () => viewModel.Result);
        }

        /// <summary>
        /// Shows the popup and answers the result once the popup has set the handle; the wait runs on a pool thread
        /// </summary>
        private static async Task<T> ShowAndWait<T>(BasePopup popup, ManualResetEvent handle, Func<T> result)
        {
            popup.Show();
            await Task.Run(() => handle.WaitOne());
            return result();
        }
    }
}
