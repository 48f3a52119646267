namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Contains settings to open modals
	/// </summary>
	public abstract class DialogSettings
	{
		/// <summary>
		/// Gets or sets the message of the dialog
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets the title of the dialog
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogSettings"/> class
		/// </summary>
		public DialogSettings()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogSettings"/> class
		/// </summary>
		/// <param name="message">The text to show</param>
		/// <param name="title">The title to show in the message window</param>
		public DialogSettings(string message, string title = null)
		{
			this.Message = message;
			this.Title = title;
		}
	}
}
