namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Contains minimal settings to open input dialog.
	/// </summary>
	public class MinimalDialogSettings
	{
		/// <summary>
		/// Gets or sets the title of the dialog
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets the buttons of the dialog
		/// </summary>
		public DialogButton Button { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MinimalDialogSettings"/> class
		/// </summary>
		public MinimalDialogSettings(string title, DialogButton button)
		{
			this.Title = title;
			this.Button = button;
		}
	}
}
