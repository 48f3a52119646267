/*
 * Builds the set of interface languages the app offers and applies one of them. ManagedLanguages
 * is built once, lazily. It keeps the supported languages that are en-US or match the system
 * language prefix, adds any languages from settings, and maps each valid culture name to a
 * capitalized native name. SetLanguage picks the UI culture from that set, while the formatting
 * culture is always en-US. GetSystemLanguage is resolved through IoC, so a concrete
 * LanguageService must be registered before the list is first read.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ObvaVex.Commissioning.Mobile.Utils;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public static class StringExtensions
    {
        public static string FirstCharToUpper( this string input )
        {
            switch( input )
            {
                case null: return null;
                case "": return "";
                // Capitalizes the first character and lowercases the rest, so "ENGLISH" becomes
                // "English".
                default: return input.First().ToString().ToUpper() + input.ToLower().Substring( 1 );
            }
        }
    }

    public abstract class LanguageService
    {
        protected static Dictionary<string, string> ManagedLanguages
        {
            get
            {
                if( managedLanguages == null )
                {
                    managedLanguages = new Dictionary<string, string>();
                    
                    var enabled = ApplicationConstants.SupportedLanguages.ToArray();
                    // With a system language of "it-IT", the prefix is "it", so "en-US" and every
                    // supported name starting with "it" are kept.
                    enabled = enabled.Where( l => l.Equals( "en-US" ) || l.StartsWith( IoC.Instance.Resolve<LanguageService>().GetSystemLanguage().Split( '-' ).First(), System.StringComparison.InvariantCultureIgnoreCase ) ).ToArray();
                    if( !string.IsNullOrWhiteSpace( ApplicationSettings.EnableLanguages ) )
                    {
                        // Languages from settings are added without the prefix filter. Duplicates
                        // are dropped later by culture name.
                        enabled = enabled.Concat( ApplicationSettings.EnableLanguages.Split( ',' ) ).ToArray();
                    }

                    foreach( var culture in enabled )
                    {
                        CultureInfo cult;
                        // Names that CultureInfo rejects are skipped.
                        try
                        {
                            cult = new CultureInfo( culture );
                        }
                        catch
                        {
                            continue;
                        }

                        if( !managedLanguages.Keys.Contains( cult.Name ) )
                        {
                            // Text from the first '(' onward is cut off, so "English (United
                            // States)" becomes "English " with its trailing space kept.
                            managedLanguages.Add( cult.Name, cult.NativeName.Split( '(' ).First().FirstCharToUpper() );
                        }
                    }
                }

                return managedLanguages;
            }
        }
        /// <summary>
        /// This cache is shared by all subclasses and is never rebuilt once filled.
        /// </summary>
        static Dictionary<string, string> managedLanguages = null;

        public static string[] ManagedLanguagesKeys
        {
            // Keys and values are both ordered by display name, so the two arrays line up index by
            // index.
            get => ManagedLanguages.OrderBy( item => item.Value ).Select( item => item.Key ).ToArray();
        }

        public static string[] ManagedLanguagesValues
        {
            get => ManagedLanguages.OrderBy( item => item.Value ).Select( item => item.Value ).ToArray();
        }

        public static void SetLanguage( string language )
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo( "en-US" );
            // Tries an exact key first, then the first key with the same language prefix, then
            // falls back to en-US. For example, "de-AT" with keys en-US and de-DE selects de-DE.
            CultureInfo.DefaultThreadCurrentUICulture = ManagedLanguagesKeys.Any( l => l.StartsWith( language.Split( '-' ).First(), System.StringComparison.InvariantCultureIgnoreCase ) ) ? new CultureInfo( ManagedLanguagesKeys.FirstOrDefault( l => l.Equals( language ) ) ?? ManagedLanguagesKeys.FirstOrDefault( l => l.StartsWith( language.Split( '-' ).First(), System.StringComparison.InvariantCultureIgnoreCase ) ) ) : new CultureInfo( "en-US" );
        }

        /// <summary>
        /// Gets the system language.
        /// </summary>
        public abstract string GetSystemLanguage();
    }
}
