/*
 * Holds the state of an export dialog built from an ExportRequest: an editable file name, an
 * optional date range clamped to the request's period limit, and a list of export targets with one
 * preselected. Whether the name field and period section show is fixed at construction from the
 * request. The caller's ManualResetEvent and the Result tuple are only stored here; nothing in
 * this class signals the event or fills the result.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Components.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class ExportDialogViewModel : NotificableEntity
    {
        private string name;
        public DateTime minDate;
        public DateTime maxDate;
        public DateTime start;
        public DateTime end;

        /// <summary>
        /// One selectable export target row; Selected raises change notification so the view can
        /// track the chosen row, while Title and Type are plain values set once.
        /// </summary>
        public class ExportTypeViewModel : NotificableEntity
        {
            public string Title { get; set; }
            public ExportType Type { get; set; }
            private bool selected;

            public bool Selected
            {
                get => selected;
                set => SetProperty(ref selected, value);
            }
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string NameLabelText => ApplicaStrings.Name + ":";

        public string FromLabelText => ApplicaStrings.From + ":";

        public string ToLabelText => ApplicaStrings.To + ":";

        public DateTime MinDate
        {
            get => minDate;
            set => SetProperty(ref minDate, value);
        }

        public DateTime MaxDate
        {
            get => maxDate;
            set => SetProperty(ref maxDate, value);
        }

        public DateTime Start
        {
            get => start;
            set => SetProperty(ref start, value);
        }

        public DateTime End
        {
            get => end;
            set => SetProperty(ref end, value);
        }

        public bool ShowEditName { get; set; }
        public bool ShowPeriod { get; set; }

        public ManualResetEvent ManualResetEvent { get; set; }
        public (string Name, ExportType Type, (DateTime Start, DateTime End) Period)? Result { get; set; }

        public List<ExportTypeViewModel> Elements { get; }

        /// <summary>
        /// Each button is shown only while its text is non-blank, so setting a text to null or
        /// whitespace hides that button.
        /// </summary>
        public bool IsPositiveButtonVisible => !string.IsNullOrWhiteSpace(PositiveButtonText);
        public bool IsNegativeButtonVisible => !string.IsNullOrWhiteSpace(NegativeButtonText);

        public string PositiveButtonText { get; set; } = ApplicaStrings.Ok;

        public string NegativeButtonText { get; set; } = ApplicaStrings.Cancel;

        /// <summary>
        /// Constructor.
        /// </summary>        
        public ExportDialogViewModel(ExportRequest request, ManualResetEvent manualResetEvent)
        {
            Name = request?.DefaultFileName;
            ManualResetEvent = manualResetEvent;
            Elements = new List<ExportTypeViewModel>();

            ShowEditName = request.AskForName;

            // With no period limit, the date fields stay at default(DateTime) and the period
            // section is hidden.
            ShowPeriod = request.PeriodLimit != null;

            if (request.PeriodLimit != null)
            {
                MinDate = request.PeriodLimit.Value.minDate.Date;
                MaxDate = request.PeriodLimit.Value.maxDate.Date;
                // Dates are cut to midnight with .Date; Start uses the request's DefaultStart when
                // present, otherwise the lower limit, while End always begins at the upper limit.
                // For example, a limit from 14:20 on one day to 08:00 four days later, with no
                // DefaultStart, gives Start and End at midnight of those same two days.
                Start = (request.DefaultStart ?? request.PeriodLimit.Value.minDate).Date;
                End = request.PeriodLimit.Value.maxDate.Date;
            }

            // Every export type gets a row except SaveLocally on iOS; a type the switch does not
            // match gets a null title.
            foreach (ExportType val in Enum.GetValues(typeof(ExportType)))
            {
                if (val == ExportType.SaveLocally &&
                    Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
                    continue;
                string title = null;
                switch (val)
                {
                    case ExportType.SaveLocally:
                        title = ApplicaStrings.Save;
                        break;
                    case ExportType.SendEmail:
                        title = ApplicaStrings.LogExportFeatureSendEmail;
                        break;
                    case ExportType.ShareWith:
                        title = ApplicaStrings.LogExportFeatureShareWith;
                        break;
                }
                Elements.Add(new ExportTypeViewModel { Title = title, Type = val });
            }

            // The first row left after the iOS filter is preselected, so a choice exists when the
            // dialog opens; First throws if no row was added.
            Elements.First().Selected = true;
        }
    }
}
