/*
 * Reports whether the caller is on Android's main thread by comparing its looper with the main
 * looper.
 */
using ObvaVex.Mobile.Services.Contracts;
using System;
using Type = System.Type;

namespace ObvaVex.Mobile.Services
{
    public class DroidDispatcherService : MobileDispatcherService
    {
        public override bool CheckAccess() => Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper;
    }
}
