namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    /// <summary>
    /// Wifi scan result.
    /// </summary>
    public class WifiScanResult
    {
        #region Properties
        /// <summary>
        /// Gets or sets the ssid.
        /// </summary>
        /// <value>
        /// The ssid.
        /// </value>
        public string Ssid { get; set; }
        
        /// <summary>
        /// Gets or sets the rssi.
        /// </summary>
        /// <value>
        /// The rssi.
        /// </value>
        public int Rssi { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is password protected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is password protected; otherwise, <c>false</c>.
        /// </value>
        public bool IsPasswordProtected { get; set; }
        #endregion Properties
    }
}
