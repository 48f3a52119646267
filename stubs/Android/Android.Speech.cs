// Part of the Android host stand-in: Android.Speech.Tts types that the Android part uses; speech is printed.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Error = -1,
        Success = 0
    }

    public enum QueueMode
    {
        Flush = 0,
        Add = 1
    }

    public class TextToSpeech : Java.Lang.Object
    {
        /// <summary>
        /// The engine is ready at once: the listener hears so on the main thread, after the constructor returns
        /// </summary>
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            AndroidHost.Post(() => listener.OnInit(OperationResult.Success));
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            Console.WriteLine($"[speak] {text}");
            return OperationResult.Success;
        }

        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }
    }
}
