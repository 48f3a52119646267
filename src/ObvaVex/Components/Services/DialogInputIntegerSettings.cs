using System;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Contains settings to open input integer dialog
	/// </summary>
	public class DialogInputIntegerSettings : DialogSettings
	{
		/// <summary>
		/// Gets or sets the default value
		/// </summary>
		public int DefaultValue { get; set; }

		/// <summary>
		/// Gets or sets the minium value
		/// </summary>
		public int Min { get; set; }

		/// <summary>
		/// Gets or sets the maximum value
		/// </summary>
		public int Max { get; set; }

		/// <summary>
		/// Gets or sets the image source to show on header
		/// </summary>
		public string Image { get; set; }

		/// <summary>
		/// Gets or sets a function used to validate the text entered by user
		/// </summary>
		public Func<string, string> Validate { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogInputIntegerSettings"/> class
		/// </summary>
		public DialogInputIntegerSettings(string message, string title, int min, int max, int defaultValue)
			: base(message, title)
		{
			this.Min = min;
			this.Max = max;
			this.DefaultValue = defaultValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogInputIntegerSettings"/> class
		/// </summary>
		public DialogInputIntegerSettings()
		{
		}
	}
}
