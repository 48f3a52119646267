using Android.Runtime;
using Android.Speech.Tts;
using ObvaVex.Commissioning.Mobile.Services.Contracts;

namespace ObvaVex.Commissioning.Mobile.Droid.Services
{
    public class DroidTextToSpeechService : Java.Lang.Object, ITextToSpeechService, TextToSpeech.IOnInitListener
    {
        string toSpeak;
        TextToSpeech speaker;

        public void OnInit([GeneratedEnum] OperationResult status)
        {
            if (status.Equals(OperationResult.Success))
            {
                // If Success, Then just let the speaker speak the given phrase
                speaker.Speak(toSpeak, QueueMode.Flush, null, null);
            }
        }

        public void Speak(string phrase)
        {
            toSpeak = phrase;

            if (speaker == null)
            {
                // If speaker has not been created yet (first time enter this method)
                // Create a new one
                speaker = new TextToSpeech(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext, this);
            }
            else
            {
                speaker.Speak(toSpeak, QueueMode.Flush, null, null);
            }
        }
    }
}
