/*
 * Turns a single firing of an event into something a caller can wait on. Each constructor attaches
 * a handler that runs the supplied action, detaches itself and then releases a semaphore. Wait and
 * WaitAsync block on that semaphore. The two constructors differ only in whether the action is
 * awaited. Create the awaiter before the event can fire, because only firings after the attach are
 * seen.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public class EventHandlerAwaiter<TEventArgs>
    {
        readonly SemaphoreSlim signal;

        public EventHandlerAwaiter( Action<EventHandler<TEventArgs>> attachEventHandler,
            Action<EventHandler<TEventArgs>> detachEventHandler, Func<TEventArgs, Task> actionToExecute )
        {
            if( attachEventHandler == null )
            {
                throw new ArgumentNullException( nameof( attachEventHandler ) );
            }

            if( detachEventHandler == null )
            {
                throw new ArgumentNullException( nameof( detachEventHandler ) );
            }

            // The count starts at 0, so waiters block until the handler releases. The maximum of 1
            // matches the single firing the handler handles before it removes itself.
            signal = new SemaphoreSlim( 0, 1 );

            // The variable is declared as null first so the delegate can refer to itself when it
            // detaches.
            EventHandler<TEventArgs> eventHandler = null;
            int fired = 0;
            eventHandler = async delegate ( object s, TEventArgs headerEventArgs )
            {
                if( Interlocked.Exchange( ref fired, 1 ) != 0 )
                {
                    return;
                }
                // Detaching and releasing happen only after the awaited action has finished, so a
                // waiter resumes after the action's work is done.
                await actionToExecute( headerEventArgs );
                detachEventHandler( eventHandler );
                signal.Release();
            };

            //attach async method as the new eventHandle.
            attachEventHandler( eventHandler );
        }

        public EventHandlerAwaiter( Action<EventHandler<TEventArgs>> attachEventHandler,
            Action<EventHandler<TEventArgs>> detachEventHandler, Action<TEventArgs> actionToExecute )
        {
            if( attachEventHandler == null )
            {
                throw new ArgumentNullException( nameof( attachEventHandler ) );
            }

            if( detachEventHandler == null )
            {
                throw new ArgumentNullException( nameof( detachEventHandler ) );
            }

            signal = new SemaphoreSlim( 0, 1 );

            EventHandler<TEventArgs> eventHandler = null;
            eventHandler = delegate ( object s, TEventArgs headerEventArgs )
            {
                actionToExecute( headerEventArgs );
                detachEventHandler( eventHandler );
                signal.Release();
            };

            //attach async method as the new eventHandle.
            attachEventHandler( eventHandler );
        }

        /// <summary>
        /// The single release is consumed by the first caller of Wait or WaitAsync.
        /// </summary>
        public Task WaitAsync()
        {
            return signal.WaitAsync();
        }

        public void Wait()
        {
            signal.Wait();
        }
    }
}
