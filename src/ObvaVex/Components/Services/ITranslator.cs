namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a generic translator interface.
    /// </summary>
    public interface ITranslator
    {
        /// <summary>
        /// Translates the specified text.
        /// </summary>
        /// <param name="text">Text to be translated.</param>
        /// <param name="sourceLanguage">Language to be translated from (language ID).</param>
        /// <param name="targetLanguage">Language to be translated to (language ID).</param>
        string Translate(string text, string sourceLanguage, string targetLanguage);
    }
}
