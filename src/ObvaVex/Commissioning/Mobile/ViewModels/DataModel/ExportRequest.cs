using System;

namespace ObvaVex.Commissioning.Mobile.ViewModels.DataModel
{
    public class ExportRequest
    {
        public string DefaultFileName { get; set; }

        /// <summary>
        /// Ask for the logs name, even if a default name was supplied in the DefaultFileName property
        /// </summary>
        public bool AskForName { get; set; }

        /// <summary>
        /// Show start and end dates request to the user, limiting the period of datalogs to export
        /// </summary>
        public (DateTime minDate, DateTime maxDate)? PeriodLimit { get; set; }

        /// <summary>
        /// Defines the default start date request to be showed to the user
        /// </summary>
        public DateTime? DefaultStart { get; set; } 
    }
}
