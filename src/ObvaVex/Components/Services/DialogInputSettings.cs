using System;
using System.Collections.Generic;
using System.Threading;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Contains settings to open input dialog
	/// </summary>
	public class DialogInputSettings : DialogSettings
	{
		/// <summary>
		/// Gets or sets a value indicating whether to select the text on show
		/// </summary>
		public bool IsTextSelected { get; set; }

		/// <summary>
		/// Gets or sets the default input value
		/// </summary>
		public string DefaultValue { get; set; }

		/// <summary>
		/// Gets or sets the type of the input
		/// </summary>
		public DialogInputType Type { get; set; }

		/// <summary>
		/// Gets or sets the image source to show in the message
		/// </summary>
		public string Image { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the user is allowed/restricted to input
		/// more then one string value.
		/// </summary>
		public bool MultiSelect { get; set; }

		/// <summary>
		/// Gets or sets the place holder of the enter text box
		/// </summary>
		public string PlaceHolder { get; set; }

		/// <summary>
		/// Gets or sets the input entry maximum length
		/// </summary>
		public int MaxLength { get; set; } = int.MaxValue;

		/// <summary>
		/// Gets or sets a func to validate the input text
		/// </summary>
		public Func<string, string> Validate { get; set; }

		/// <summary>
		/// Gets or sets the list of the values to show
		/// </summary>
		public IList<string> Values { get; set; }

		/// <summary>
		/// Gets or sets the cancellation token
		/// </summary>
		public CancellationToken? Token { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogInputSettings"/> class
		/// </summary>
		public DialogInputSettings(string message, string title = null, DialogInputType type = DialogInputType.Default, string placeHolder = "", Func<string, string> validate = null, CancellationToken? token = null)
			: this(message, title, string.Empty, validate, token)
		{
			this.Type = type;
			this.PlaceHolder = placeHolder;
			this.Validate = validate;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogInputSettings"/> class
		/// </summary>
		public DialogInputSettings(string message, string title, DialogInputType type, int maxlength, Func<string, string> validate = null, CancellationToken? token = null)
			: this(message, title, string.Empty, validate, token)
		{
			this.Type = type;
			this.MaxLength = maxlength;
			this.Validate = validate;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogInputSettings"/> class
		/// </summary>
		public DialogInputSettings(string message, string title, string image, string defaultValue, Func<string, string> validate = null, CancellationToken? token = null)
			: this(message, title, defaultValue, validate, token)
		{
			this.Image = image;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogInputSettings"/> class
		/// </summary>
		public DialogInputSettings(string message, string title, string defaultValue, Func<string, string> validate = null, CancellationToken? token = null)
			: this(message, title, validate, token)
		{
			// Gets the default value
			this.DefaultValue = defaultValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogInputSettings"/> class
		/// </summary>
		public DialogInputSettings(string message, string title, IList<string> values, bool multiselect = false, string defaultValue = null, CancellationToken? token = null)
			: base(message, title)
		{
			this.Values = values;
			this.MultiSelect = multiselect;
			this.DefaultValue = defaultValue;
			this.Token = token;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogInputSettings"/> class
		/// </summary>
		public DialogInputSettings(string message, string title, Func<string, string> validate = null, CancellationToken? token = null)
			: base(message, title)
		{
			this.Validate = validate;
			this.Token = token;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DialogInputSettings"/> class
		/// </summary>
		public DialogInputSettings()
		{
		}
	}
}
