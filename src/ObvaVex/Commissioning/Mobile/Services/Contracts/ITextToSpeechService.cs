/*
 * A single Speak method that takes the phrase as a string.
 */
using System;

namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface ITextToSpeechService
    {
        void Speak(String phrase);
    }
}
