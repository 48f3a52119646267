/*
 * Backs a dialog that asks for several entries at once, built from a list of EntryInputData plus a
 * title and message; each text is marked visible only when non-blank. ResultList copies each
 * entry's DefaultValue into Result in list order.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Services;
using System.Collections.Generic;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class RequestMultipleInputViewModel : NotificableEntity
    {
        public ManualResetEvent ManualResetEvent { get; set; }

        public CancellationToken? Token { get; set; }

        public string Title { get; set; }
        public bool IsTitleVisible => !string.IsNullOrWhiteSpace(Title);

        public string Message { get; set; }
        public bool IsMessageVisible => !string.IsNullOrWhiteSpace(Message);

        List<EntryInputData> values;
        public List<EntryInputData> Values 
        {
            // A null list reads as a new empty list on each access, so items added to that
            // returned list are not kept.
            get => values ?? new List<EntryInputData>();
            set => SetProperty(ref values, value) ;
        }

        public List<string> Result { get; set; }

        public bool IsPositiveButtonVisible => !string.IsNullOrWhiteSpace(PositiveButtonText);
        public bool IsNegativeButtonVisible => !string.IsNullOrWhiteSpace(NegativeButtonText);

        public string PositiveButtonText { get; set; } = ApplicaStrings.Ok;

        public string NegativeButtonText { get; set; } = ApplicaStrings.Cancel;

        public RequestMultipleInputViewModel(string message, string title, List<EntryInputData> entryInputDatas, ManualResetEvent manualResetEvent)
        {
            this.Result = new List<string>();
            Title = title;
            Message = message;
            Values = entryInputDatas;
            ManualResetEvent = manualResetEvent;
        }
        /// <summary>
        /// Appends rather than replaces, so Result grows by Values.Count on each call; with two
        /// entries, calling it twice leaves four strings.
        /// </summary>
        public void ResultList()
        {
            foreach (EntryInputData item in Values)
            {
                Result.Add(item.DefaultValue);
            }
        }
    }
}
