/*
 * Converts WCHAR values to and from text. Parsing accepts either one literal character or a dollar
 * sign followed by four hex digits, which are read as a 16-bit hex code and cast to a UTF-16
 * char. Formatting writes control characters in that dollar form and everything else as is, always
 * inside double quotes. One lazily created instance is shared.
 */
using System;
using System.Text.RegularExpressions;

namespace ObvaVex.Targeting
{
	/// <summary>
	/// A data type formatter for WCHAR values.
	/// </summary>
	public sealed class DataTypeFormatterWideChar : DataTypeFormatter
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static DataTypeFormatterWideChar instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static DataTypeFormatterWideChar Instance
		{
			get { return instance ?? (instance = new DataTypeFormatterWideChar()); }
		}

		/// <summary>
		/// Gets the description of the type.
		/// </summary>
		public override string Description
		{
			get { return Resources.TargetingStrings.WChar; }
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DataTypeFormatterWideChar"/> class.
		/// </summary>
		private DataTypeFormatterWideChar()
		{ }

		/// <summary>
		/// Try to parse the given text into the given object value token.
		/// </summary>
		/// <param name="text">The text to parse.</param>
		/// <param name="result">The result of the parsed operation.</param>
		/// <returns>An error message; otherwise null.</returns>
		public override string TryParse(string text, out char result)
		{
			// Test for a hexa character
			if (Regex.IsMatch(text, "^[$][A-Fa-f0-9]{4}$"))
				text = ((char)Convert.ToUInt16(text.Substring(1, 4), 16)).ToString();

			// Try to parse the character
			if (text.Length == 1)
			{
				// Reached for a plain one-character input, or after a dollar form has been
				// decoded; for example "$000A" becomes the line feed character.
				result = Convert.ToChar(text);
				return null;
			}
			else
			{
				// Any other length fails, including empty text and two-character surrogate pairs.
				// The result is the null character and the message names the WCHAR type.
				result = '\0';
				return string.Format(Resources.TargetingStrings.InputNotRecognized, Resources.TargetingStrings.WChar);
			}
		}

		/// <inheritdoc/>
		public override string ToString(char value)
		{
			string text = value.ToString();
			// Control characters are written as four upper-case hex digits, so a line feed gives
			// "$000A". TryParse expects that form without the surrounding quotes.
			if (char.IsControl(value))
				text = string.Format("${0:X4}", Convert.ToInt16(value));

			return "\"" + text + "\"";
		}
	}
}
