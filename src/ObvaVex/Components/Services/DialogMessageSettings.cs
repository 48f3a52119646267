using System;
using System.Threading;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Contains settings to open message dialog
	/// </summary>
	public class DialogMessageSettings : DialogSettings
	{
		/// <summary>
		/// Gets or sets the visible buttons
		/// </summary>
		public DialogButton Buttons { get; set; } = DialogButton.OK;

		/// <summary>
		/// Gets or sets the buttons texts
		/// </summary>
		public string[] ButtonsTexts { get; set; } = new string[0];

		/// <summary>
		/// Gets or sets the type of the message
		/// </summary>
		public DialogMessageType Type { get; set; } = DialogMessageType.Information;

		/// <summary>
		/// Gets or sets a flag which indicates if the message has a close button
		/// </summary>
		public bool HasCloseButton { get; set; } = true;

		/// <summary>
		/// Gets or sets the image source to show on header
		/// </summary>
		public string Image { get; set; }

		/// <summary>
		/// Gets or sets the cancellation token to close the dialog
		/// </summary>
		public CancellationToken? Token { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogMessageSettings"/> class
		/// </summary>
		public DialogMessageSettings(string message, string title, string image, DialogMessageType type = DialogMessageType.Information, DialogButton buttons = DialogButton.OK, CancellationToken? token = null, params string[] buttonsTexts)
			: this(message, title, type, buttons, token, buttonsTexts)
		{
			this.Image = image;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogMessageSettings"/> class
		/// </summary>
		public DialogMessageSettings(string message, DialogMessageType type = DialogMessageType.Information, DialogButton buttons = DialogButton.OK, CancellationToken? token = null, params string[] buttonsTexts)
			: this(message, (string)null, type, buttons, token, buttonsTexts)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogMessageSettings"/> class
		/// </summary>
		public DialogMessageSettings(string message, DialogMessageType messageType = DialogMessageType.Information, DialogButton options = DialogButton.OK)
			: this(message, messageType, options, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogMessageSettings"/> class
		/// </summary>
		public DialogMessageSettings(string message, string title, DialogMessageType type = DialogMessageType.Information, DialogButton buttons = DialogButton.OK, CancellationToken? token = null, params string[] buttonsTexts)
			: base(message, title)
		{
			this.Type = type;
			this.Buttons = buttons;
			this.Token = token;
			this.ButtonsTexts = buttonsTexts;
		}
	}
}
