/*
 * Tracks whether NFC is enabled and tells registered listeners whenever the system broadcasts a
 * change. The state is read from the default NFC adapter at construction and on every broadcast. A
 * new listener is told the current state as soon as it is added.
 */
using Android.App;
using Android.Content;
using Android.Nfc;
using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile.Droid.Receivers
{
    public class NFCStateReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Stays null on a device with no NFC adapter, and then no listener is ever notified.
        /// </summary>
        protected bool? active;
        protected List<INFCStateReceiverListener> Listeners { get; } = new List<INFCStateReceiverListener>();

        public NFCStateReceiver()
        {
            
            NfcAdapter nfcAdapter = NfcAdapter.GetDefaultAdapter(Application.Context);
            if (nfcAdapter == null)
            {
                return;
            }
            active = nfcAdapter.IsEnabled;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            
            NfcAdapter nfcAdapter = NfcAdapter.GetDefaultAdapter(Application.Context);
            if (nfcAdapter == null)
            {
                return;
            }
            // The state is read again from the adapter, not from the intent extras, so any
            // broadcast this receiver gets refreshes it.
            active = nfcAdapter.IsEnabled;
            NotifyStateToAll();
        }

        private void NotifyStateToAll()
        {

            foreach (INFCStateReceiverListener listener in Listeners)
            {
                NotifyState(listener);
            }
        }

        private void NotifyState(INFCStateReceiverListener listener)
        {
            // Unknown state and null listeners are skipped.
            if (!active.HasValue || listener == null)
            {
                return;
            }

            if (active.Value == true)
            {
                listener.NFCAvailable();
            }
            else
            {
                listener.NFCUnavailable();
            }
        }

        /// <summary>
        /// Adding the same listener twice makes it notified twice per change; RemoveListener
        /// removes one entry.
        /// </summary>
        public void AddListener(INFCStateReceiverListener listener)
        {
            Listeners.Add(listener);
            NotifyState(listener);
        }

        public void RemoveListener(INFCStateReceiverListener listener)
        {
            Listeners.Remove(listener);
        }
    }
}
