namespace ObvaVex.Components.Commands
{
    /// <summary>
    /// Message sent through the Messenger to ask or tell the application about its exit.
    /// </summary>
    public class WorkspaceMessage
    {
        /// <summary>
        /// Gets the action of the message.
        /// </summary>
        public WorkspaceAction Action { get; }

        /// <summary>
        /// Gets if the action has to be done without asking (e.g. without closing the workspace first).
        /// </summary>
        public bool ForceOperation { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceMessage"/> class.
        /// </summary>
        /// <param name="action">The action of the message.</param>
        /// <param name="forceOperation">If the action has to be forced.</param>
        public WorkspaceMessage(WorkspaceAction action, bool forceOperation = false)
        {
            Action = action;
            ForceOperation = forceOperation;
        }
    }
}
