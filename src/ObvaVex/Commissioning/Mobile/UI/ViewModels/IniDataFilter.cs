/*
 * Plain data holders for a filter read from INI data: its key and name, custom and hidden flags, a
 * visualization type, and a list of associations. Each association names a log and carries
 * string-keyed maps of variables, labels, colors, minimums and maximums.
 */
using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class IniDataFilter
    {
        public bool IsCustom { get; set; }
        public bool IsHidden { get; set; }
        public string FilterKey { get; set; }
        public string FilterName { get; set; }
        public VisualizationType VisualizationType { get; set; }
        /// <summary>
        /// This property has no initializer, so it stays null until it is assigned.
        /// </summary>
        public List<IniDataAssociation> DataAssociation { get; set; }
    }
    public class IniDataAssociation
    {
        public string LogName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// All five maps start out empty, not null.
        /// </summary>
        public Dictionary<string, string> Vars { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Labels { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Colors { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Mins { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Maxs { get; set; } = new Dictionary<string, string>();
    }
}
