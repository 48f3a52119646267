using System;

namespace ObvaVex.Commissioning.Services
{
    /// <summary>Service that Manages the Communication Status for the UI</summary>
    public class CommunicationStatusService
    {
        private DateTime? lastEditTime;

        /// <summary>Gets the time of the Last Edit occured on the Communication Status</summary>
        public DateTime LastEditTime
        {
            get { return lastEditTime ?? DateTime.Now; }
        }
        /// <summary>Gets the Last Communication Status</summary>
        public string LastStatus { get; private set; } = String.Empty;

        /// <summary>Updates the Communication Status and the Time of the Last Edit</summary>
        /// <param name="status">Communication Status</param>
        public void UpdateStatus(string status)
        {
            LastStatus = status;
            lastEditTime = DateTime.Now;
        }
    }
}
