/*
 * Reports the system language from the default Java locale as language-country, such as "de-AT",
 * or just the language, such as "de", when no country is set.
 */
using ObvaVex.Commissioning.Mobile.Services;
using Java.Lang;


namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidLanguageService : LanguageService
    {
        public override string GetSystemLanguage()
        {
            var locale = Java.Util.Locale.Default;
            return string.IsNullOrEmpty(locale.Country) ? locale.Language : locale.Language + "-" + locale.Country;
        }
    }
}
