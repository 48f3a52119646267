/*
 * Wraps the device's NFC adapter. Initialize looks the adapter up, can send the user to the NFC
 * settings until NFC is on, and turns on reader mode so that NFC-A and NFC-V tags reach the
 * BaseNFCAdapter held in NFCSource. The inherited isNfcEnabled field keeps the result of the last
 * check, and reader mode is turned off again on dispose. Initialize must run first, because
 * IsNfcEnabled dereferences the adapter it assigns.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Nfc;
using Android.Nfc.Tech;
using Android.OS;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Mobile.Contracts;
using ObvaVex.Mobile.NFC;
using Plugin.CurrentActivity;
using TFUtils = ObvaVex.Utils.TaskUtils;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidNFCManager : BaseNFCManager
    {
        //-------------------------------------------------------------------------------------------------------------
        private NfcAdapter nfcAdapter;

        //-------------------------------------------------------------------------------------------------------------
        private IIntentsLauncher intentsLauncherActivity;
        /// <summary>
        /// Looked up from the current activity on first use and cached, so later activity changes
        /// are not picked up.
        /// </summary>
        private IIntentsLauncher IntentsLauncherActivity => intentsLauncherActivity ?? (intentsLauncherActivity = CrossCurrentActivity.Current.Activity as IIntentsLauncher);

        //-------------------------------------------------------------------------------------------------------------
        public override bool IsNfcEnabled => nfcAdapter.IsEnabled;
        public override bool IsNfcFeatureAvailable => nfcAdapter != null;

        //-------------------------------------------------------------------------------------------------------------
        private void EnsureNfcEnabled()
        {
            // When NFC is off, the settings screen is opened and checked again when it returns;
            // the handler calls this method again, so the user is sent back to the settings on
            // each return until NFC is on. Each failed check also shows the enable-NFC message.
            isNfcEnabled = CheckNFCAdapter();
            if (!isNfcEnabled)
            {
                void nfcIntentResultHandler(Result resultCode, Intent resultIntent)
                {
                    isNfcEnabled = CheckNFCAdapter();
                    if (!isNfcEnabled)
                    {
                        EnsureNfcEnabled();
                    }
                }
                IntentsLauncherActivity.StartAsyncActivity(new Intent(Android.Provider.Settings.ActionNfcSettings), nfcIntentResultHandler);
            }
        }

        //-------------------------------------------------------------------------------------------------------------
        public void DisableNFCReaderMode()
        {
            if (nfcAdapter != null)
            {
                try
                {
                    // Exceptions from disabling are swallowed, and the flag is cleared either way.
                    nfcAdapter.DisableReaderMode(CrossCurrentActivity.Current.Activity);
                } catch { }
                isNfcEnabled = false;
            }
        }

        //-------------------------------------------------------------------------------------------------------------
        public void EnableNFCReaderMode()
        {
            // Reader mode starts only when NFCSource is a BaseNFCAdapter, which is passed as the
            // reader callback; only the NfcA and NfcV technologies are requested.
            if (NFCSource is BaseNFCAdapter NFCAdapter)
                nfcAdapter.EnableReaderMode(CrossCurrentActivity.Current.Activity, NFCAdapter, NfcReaderFlags.NfcA | NfcReaderFlags.NfcV, null);
        }

        //-------------------------------------------------------------------------------------------------------------
        private bool CheckNFCAdapter()
        {
            if (nfcAdapter == null || !nfcAdapter.IsEnabled)
            {
                // The enable-NFC message is shown without awaiting it, and false is returned at
                // once.
                DialogService.ShowMessageAsync(new DialogMessageSettings(ApplicaStrings.EnableNFCMessage, DialogMessageType.Confirm, DialogButton.OK), 2000);
                return false;
            }

            return true;
        }

        //-------------------------------------------------------------------------------------------------------------
        public bool Initialize(bool force)
        {
            // Returns false without touching reader mode when the device has no NFC hardware.
            nfcAdapter = NfcAdapter.GetDefaultAdapter(Android.App.Application.Context);
            if (nfcAdapter == null) //Nfc is NOT supported
                return false;

            // Availability is already known to be true here, so force alone decides whether the
            // user is prompted.
            if (IsNfcFeatureAvailable && force)
                EnsureNfcEnabled();

            // Reader mode is requested even when NFC is still off.
            EnableNFCReaderMode();

            return true;
        }

        //-------------------------------------------------------------------------------------------------------------
        public override void Enable()
        {
            // Unlike EnsureNfcEnabled, this opens the settings without waiting for a result or
            // checking again.
            if (IsNfcFeatureAvailable && !IsNfcEnabled)
            {
                CrossCurrentActivity.Current.Activity.StartActivity(new Intent(Android.Provider.Settings.ActionNfcSettings));
            }
        }

        //-------------------------------------------------------------------------------------------------------------
        protected override void OnDispose()
        {
            // Reader mode is only disabled when NFC is still on at dispose time.
            if (nfcAdapter?.IsEnabled ?? false)
            {
                DisableNFCReaderMode();
            }

            base.OnDispose();
        }
    }
}
