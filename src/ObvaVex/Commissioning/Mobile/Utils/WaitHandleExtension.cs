/*
 * Lets a caller await a WaitHandle. The thread pool waits on the handle and completes a
 * TaskCompletionSource with true when the handle is signalled or false on timeout, and the token
 * cancels the task. The overloads default the timeout to infinite and the token to None.
 */
using System.Threading.Tasks;
using System.Threading;
using System;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class WaitHandleExtension
    {
        public async static Task<bool> WaitOneAsync( this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken )
        {
            RegisteredWaitHandle registeredHandle = null;
            CancellationTokenRegistration tokenRegistration = default( CancellationTokenRegistration );
            try
            {
                var tcs = new TaskCompletionSource<bool>();
                // Passing true for executeOnlyOnce makes the callback run a single time.
                // TrySetResult and TrySetCanceled let the signal, the timeout and cancellation
                // race; whichever comes first decides the outcome.
                registeredHandle = ThreadPool.RegisterWaitForSingleObject(
                    handle,
                    ( state, timedOut ) => ( (TaskCompletionSource<bool>)state ).TrySetResult( !timedOut ),
                    tcs,
                    millisecondsTimeout,
                    true );
                tokenRegistration = cancellationToken.Register(
                    state => ( (TaskCompletionSource<bool>)state ).TrySetCanceled(),
                    tcs );
                // Cancellation surfaces here as a TaskCanceledException.
                return await tcs.Task;
            }
            finally
            {
                // Unregistering the wait and disposing the token registration ensure neither
                // callback outlives this call, whatever the outcome.
                if( registeredHandle != null )
                    registeredHandle.Unregister( null );
                tokenRegistration.Dispose();
            }
        }

        public static Task<bool> WaitOneAsync( this WaitHandle handle, TimeSpan timeout, CancellationToken cancellationToken )
        {
            // The TimeSpan is truncated to whole milliseconds. Timeout.InfiniteTimeSpan becomes
            // -1, which means wait forever.
            return handle.WaitOneAsync( (int)timeout.TotalMilliseconds, cancellationToken );
        }

        public static Task<bool> WaitOneAsync( this WaitHandle handle, CancellationToken cancellationToken )
        {
            return handle.WaitOneAsync( Timeout.Infinite, cancellationToken );
        }

        public static Task<bool> WaitOneAsync( this WaitHandle handle )
        {
            return handle.WaitOneAsync( Timeout.Infinite, CancellationToken.None );
        }
    }
}
