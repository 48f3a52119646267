// Stand-in of Plugin.BluetoothLE for building and running without a phone: the Acr.Reactive helper
// that the project's Plugin/BluetoothLE/Extensions.cs calls.
using System;

namespace Acr.Reactive
{
    public static class RxExtensions
    {
        /// <summary>
        /// Sends one value and completes.
        /// </summary>
        public static void Respond<T>(this IObserver<T> ob, T value)
        {
            ob.OnNext(value);
            ob.OnCompleted();
        }
    }
}
