/*
 * A Binder that gives bound clients a direct reference to the FWUpdateService instance.
 */
using Android.OS;

namespace ObvaVex.Commissioning.Mobile.Droid.Services
{
    public class UpdateServiceBinder : Binder
    {
        public FWUpdateService Service { get; }

        public UpdateServiceBinder(FWUpdateService service)
        {
            Service = service;
        }
    }
}
