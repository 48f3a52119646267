using System;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Settings of the Double Entry message
    /// </summary>
    public class DoubleEntryInputSettings
    {
        /// <summary>
        /// Title of the message box
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// First part of the input data
        /// </summary>
        public EntryInputData FirstEntry { get; set; }

        /// <summary>
        /// Second part of the input data
        /// </summary>
        public EntryInputData SecondEntry { get; set; }

        /// <summary>
        /// Type of the input dialog
        /// </summary>
        public DialogMessageType MessageType { get; set; }

        /// <summary>
        /// Buttons present on input dialog
        /// </summary>
        public DialogButton Button { get; set; }
    }
}
