/*
 * Wraps one entry of a slash-separated configuration tree for list display: an entry with no
 * Configuration is a folder, and any other entry is a configuration file. The constructor splits
 * the path to derive ParentPath and the folder name. TargetPath uses ParentPath to work out where
 * a back entry leads. The owner supplies GetMenuActions to build the actions for each item.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.ViewModels.DataModel
{
    public class ConfigurationListView_ElementAdapter : BaseViewModel
    {
        #region Public Properties

        public bool IsFolder => Configuration == null;
        public bool IsBackFolder { get; set; }
        public bool IsRootFolder { get; set; }
        public bool CanDelete { get; private set; }
        public string Path { get; }
        public string ParentPath { get; }
        public string TargetPath
        {
            get
            {
                // A back entry strips the last segment from ParentPath, so ParentPath "a/b/c"
                // gives "a/b", and a ParentPath without '/' is returned unchanged. Every other
                // entry targets its own Path.
                string currentFolder = ParentPath.Split('/').Last();

                return !IsBackFolder ? Path : ParentPath.Substring(0, ParentPath.Length - (ParentPath.Contains('/') ? currentFolder.Length + 1 : 0));
            }
        }

        private string fileName;
        /// <summary>
        /// A back entry shows "..", a folder shows its last path segment, and a configuration shows
        /// Configuration.Name.
        /// </summary>
        public string Name => IsFolder ? IsBackFolder ? ".." : folderName : fileName;

        public string Version => Configuration?.Info.Version;
        public string TextVersion => ApplicaStrings.Version + " " + Version;

        public string LeftIcon => IsBackFolder ? "ic_parent_folder.png" : IsFolder ? "ic_folder.png" : "ic_configuration.png";

        public ConfigurationType Type { get; private set; }

        public Configuration Configuration { get; }

        public Func<ConfigurationListView_ElementAdapter, Dictionary<string, Action<ConfigurationListView_ElementAdapter>>> GetMenuActions { get; set; }

        #endregion

        #region Constructors

        string folderName;

        public ConfigurationListView_ElementAdapter(string path, Configuration configuration, ConfigurationType type)
        {
            // A null or blank path throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            Path = path;
            Type = type;

            Configuration = configuration;
            // Worked example: path "a/b/c" gives ParentPath "a/b" and folder name "c". A single
            // segment such as "a" gives ParentPath "a", the same as Path.
            string[] pathSplitted = path.Split('/');
            string currentFolder = pathSplitted.Last();
            ParentPath = path.Substring(0, path.Length - (pathSplitted.Length > 1 ? currentFolder.Length + 1 : 0));

            if (Configuration == null)
            {
                folderName = currentFolder;
                return;
            }

            fileName = Configuration.Name;
        }

        #endregion
    }
}
