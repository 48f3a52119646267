/*
 * Sends trace messages to one replaceable static callback; when no callback is set, messages are
 * dropped.
 */
namespace ObvaVex.Communication
{
    public static class CommTrace
    {
        public delegate void OnTraceDelegate(object sender, string message);

        private static OnTraceDelegate onTrace;

        public static void SetTraceRoutine(OnTraceDelegate onTraceRoutine)
        {
            onTrace = onTraceRoutine;
        }

        public static void Trace(object sender, string message)
        {
            if (onTrace != null)
                onTrace(sender, message);
        }

        public static void Trace(object sender, string message, params string[] args)
        {
            // If formatting throws, the raw message is sent instead. An exception from the
            // callback also lands in catch, so the callback runs a second time.
            if (onTrace != null)
                try { onTrace(sender, string.Format(message, args)); }
                catch { onTrace(sender, message); }
        }
    }
}
