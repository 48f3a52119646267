namespace ObvaVex.Commissioning.Mobile
{
    /// <summary>
    /// The library the app's machine profiles come from (<see cref="ApplicationConstants.ProfilesLibrary"/>).
    /// </summary>
    public enum ProfilesLibrary
    {
        /// <summary>
        /// No particular library: a device without a profile is taken for a BCU.
        /// </summary>
        None,

        /// <summary>
        /// Air conditioning: a device without a profile is taken for an ACU.
        /// </summary>
        AC
    }
}
