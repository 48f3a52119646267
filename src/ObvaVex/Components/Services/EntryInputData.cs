namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Input Entry data
	/// </summary>
	public class EntryInputData
	{
		/// <summary>
		/// Gets or sets a value indicating whether to select the text on show
		/// </summary>
		public bool IsTextSelected { get; set; }

		/// <summary>
		/// Gets or sets the message of the dialog
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets the place holder of the enter text box
		/// </summary>
		public string Placeholder { get; set; }

		/// <summary>
		/// Gets or sets the default input value
		/// </summary>
		public string DefaultValue { get; set; }

		/// <summary>
		/// Gets or sets the type of the input
		/// </summary>
		public DialogInputType DialogInputType { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Entry message</param>
		/// <param name="placeholder">Entry placeholder</param>
		/// <param name="defaultValue">Default value</param>
		/// <param name="inputType">Input type</param>
		public EntryInputData(string message, string placeholder = null, string defaultValue = null, DialogInputType inputType = DialogInputType.Default)
		{
			this.Message = message ?? string.Empty;
			this.Placeholder = placeholder ?? string.Empty;
			this.DefaultValue = defaultValue ?? string.Empty;
			this.DialogInputType = inputType;
		}
	}
}
