using System;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Contains settings to open file dialog
	/// </summary>
	public class DialogFileSettings : DialogSettings
	{
		/// <summary>
		/// The extension filters
		/// </summary>
		private Tuple<string, string>[] extensionFilters;

		/// <summary>
		/// Gets or sets the default directory
		/// </summary>
		public string DefaultDirectory { get; set; }

		/// <summary>
		/// Gets or sets the default extension
		/// </summary>
		public string DefaultExtension { get; set; }

		/// <summary>
		/// Gets or sets the default file name
		/// </summary>
		public string DefaultFileName { get; set; }

		/// <summary>
		/// Gets or sets the extension of the files to show
		/// </summary>
		public string ExtensionDescription { get; set; }

		/// <summary>
		/// Gets or sets the filter of extensions to show
		/// </summary>
		public Tuple<string, string>[] ExtensionFilters
		{
			get
			{
				if (this.extensionFilters == null)
				{
					if (!string.IsNullOrEmpty(this.DefaultExtension))
					{
						this.extensionFilters = new[] { Tuple.Create(this.DefaultExtension, this.ExtensionDescription ?? string.Empty) };
					}
					else
					{
						this.extensionFilters = new Tuple<string, string>[0];
					}
				}
				return this.extensionFilters;
			}
			set
			{
				this.extensionFilters = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user is allowed/restricted to input
		/// more then one string value.
		/// </summary>
		public bool MultiSelect { get; set; }

		/// <summary>
		/// Selected file index
		/// </summary>
		public int FilterIndex { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogFileSettings"/> class
		/// </summary>
		public DialogFileSettings(string title, string defaultFileName, string defaultExtension, Tuple<string, string>[] extensionFilters, string defaultDirectory = null, bool multiselect = false)
			: this(title, defaultFileName, defaultExtension, string.Empty, defaultDirectory, multiselect)
		{
			this.ExtensionFilters = extensionFilters;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogFileSettings"/> class
		/// </summary>
		public DialogFileSettings(string title = null, string defaultFileName = null, string defaultExtension = null, string extensionDescription = null, string defaultDirectory = null, bool multiselect = false)
			: this(title, defaultFileName, defaultExtension)
		{
			this.ExtensionDescription = extensionDescription;
			this.DefaultDirectory = defaultDirectory;
			this.MultiSelect = multiselect;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogFileSettings"/> class
		/// </summary>
		public DialogFileSettings(string title, string defaultFileName, string defaultExtension)
			: base(null, title)
		{
			this.DefaultFileName = defaultFileName;
			this.DefaultExtension = defaultExtension;
		}
	}
}
