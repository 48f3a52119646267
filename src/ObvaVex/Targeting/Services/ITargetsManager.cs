namespace ObvaVex.Targeting.Services
{
    /// <summary>
    /// Keeps the list of the targets, saved in a targets file, and the active target.
    /// </summary>
    public interface ITargetsManager
    {
        /// <summary>
        /// Gets the active target; null when there is none.
        /// </summary>
        Target ActiveTarget { get; }

        /// <summary>
        /// Loads the targets from the given file and activates the default one.
        /// </summary>
        /// <param name="targetsFilePath">The path of the targets file.</param>
        void Initialize(string targetsFilePath);

        /// <summary>
        /// Disconnects the targets and saves them to the targets file.
        /// </summary>
        void Deinitialize();

        /// <summary>
        /// Makes the given target the active one.
        /// </summary>
        /// <param name="target">The target, or null for none.</param>
        void SetActiveTarget(Target target);

        /// <summary>
        /// Creates a new target and adds it to the list.
        /// </summary>
        /// <returns>The new target.</returns>
        Target CreateTarget();

        /// <summary>
        /// Removes a target from the list.
        /// </summary>
        /// <param name="target">The target.</param>
        void RemoveTarget(Target target);

        /// <summary>
        /// Asks the user for a new name of the target and renames it.
        /// </summary>
        /// <param name="target">The target.</param>
        void RenameTarget(Target target);

        /// <summary>
        /// Disconnects and removes all the targets; none is active then.
        /// </summary>
        void ClearTargets();
    }
}
