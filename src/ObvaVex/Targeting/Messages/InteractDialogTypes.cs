namespace ObvaVex.Targeting.Messages
{
    /// <summary>
    /// Kinds of user interaction a target asks for through its InteractDialog delegate; each kind
    /// comes with the dialog settings class of the matching dialog service call.
    /// </summary>
    public enum InteractDialogTypes
    {
        /// <summary>
        /// A modal message (<see cref="ObvaVex.Components.Services.DialogMessageSettings"/>).
        /// </summary>
        Message,
        /// <summary>
        /// A non-modal message, answered with its dialog (<see cref="ObvaVex.Components.Services.DialogMessageSettings"/>).
        /// </summary>
        NonModalMessage,
        /// <summary>
        /// A text input (<see cref="ObvaVex.Components.Services.DialogInputSettings"/>).
        /// </summary>
        Input,
        /// <summary>
        /// An integer input (<see cref="ObvaVex.Components.Services.DialogInputIntegerSettings"/>).
        /// </summary>
        InputInteger,
        /// <summary>
        /// A file to save (<see cref="ObvaVex.Components.Services.DialogFileSettings"/>).
        /// </summary>
        SaveFile,
        /// <summary>
        /// Files to open (<see cref="ObvaVex.Components.Services.DialogFileSettings"/>).
        /// </summary>
        BrowseFile,
        /// <summary>
        /// Whether to upload the target.
        /// </summary>
        UploadTarget,

        // Other names of the types above
        InputString = Input,
        FileToSave = SaveFile,
        FileToBrowse = BrowseFile
    }
}
