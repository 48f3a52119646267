using System.Collections.Generic;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Options the application offers to the user</summary>
    public static class ApplicationOptions
    {
        /// <summary>Languages of the user interface: display name and culture name</summary>
        public static IDictionary<string, string> AvailableLanguages { get; } = new Dictionary<string, string>()
        {
            { "English", "en-US" }
        };

        /// <summary>Themes of the user interface</summary>
        public static IList<string> AvailableThemes { get; } = new List<string>()
        {
            "Light",
            "Dark"
        };
    }
}
