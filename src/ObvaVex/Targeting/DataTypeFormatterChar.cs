/*
 * Converts single-byte CHAR values to and from text. Parsing accepts either one literal character
 * or a dollar sign followed by two hex digits, which are read as a byte and taken as the character
 * with that code. Formatting writes printable characters as they are and control characters in
 * that dollar form, always inside single quotes. One lazily created instance is shared.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace ObvaVex.Targeting
{
	/// <summary>
	/// A data type formatter for CHAR values.
	/// </summary>
	public sealed class DataTypeFormatterChar : DataTypeFormatter
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static DataTypeFormatterChar instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static DataTypeFormatterChar Instance
		{
			get { return instance ?? (instance = new DataTypeFormatterChar()); }
		}

		/// <summary>
		/// Gets the description of the type.
		/// </summary>
		public override string Description
		{
			get { return Resources.TargetingStrings.Char; }
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DataTypeFormatterChar"/> class.
		/// </summary>
		private DataTypeFormatterChar()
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
			if (Regex.IsMatch(text, "^[$][A-Fa-f0-9]{2}$"))
				text = ((char)Convert.ToByte(text.Substring(1, 2), 16)).ToString();

			// Try to parse the character
			if (text.Length == 1)
			{
				// Reached for a plain one-character input, or after a dollar form has been
				// decoded; for example "$0A" becomes the line feed character.
				result = Convert.ToChar(text);
				return null;
			}
			else
			{
				// Any other length fails, including empty text and longer words. The result is the
				// null character and the message names the CHAR type.
				result = '\0';
				return string.Format(Resources.TargetingStrings.InputNotRecognized, Resources.TargetingStrings.Char);
			}
		}

		/// <inheritdoc/>
		public override string ToString(char value)
		{
			string text = value.ToString();
			// Control characters are written as two upper-case hex digits, so a line feed gives
			// '$0A'. TryParse expects that form without the surrounding quotes.
			if (char.IsControl(value))
				text = string.Format("${0:X2}", Convert.ToByte(value));

			return "'" + text + "'";
		}
	}
}
