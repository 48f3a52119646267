/*
 * One plug-and-play program found in the PJ folder of the device's USB pen drive or SD card, as
 * DevicesManager.BrowsePlugPlayPrograms lists it.
 */
namespace ObvaVex.Commissioning.Mobile.Services
{
    /// <summary>
    /// Defines the <see cref="PJProgFolder" />
    /// </summary>
    public class PJProgFolder
    {
        /// <summary>
        /// Gets or sets the name of the program
        /// </summary>
        public string PrgName { get; set; }

        /// <summary>
        /// Gets or sets the description of the program
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether both companion files of the program could be read
        /// </summary>
        public bool HasCompleteFiles { get; set; }
    }
}
