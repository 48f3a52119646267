/*
 * Holds one language's translated texts as name and text pairs, serialized as a Language root
 * element. The root has a Name attribute and repeated Value elements, each holding its name as an
 * attribute and its text as content. Loading and saving go through XmlUtils. Values is guarded so
 * that lookups never see a null array.
 */
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using ObvaVex.Utils;

namespace ObvaVex.Targeting
{
	/// <summary>
	/// Represents a language data with its texts.
	/// </summary>
	[XmlRoot("Language")]
	public class LanguageData
	{
		#region Properties

		/// <summary>
		/// Gets or sets the name of this language.
		/// </summary>
		[XmlAttribute]
		[DefaultValue("")]
		public string Name { get; set; } = string.Empty;

		/// <summary>
		/// The values of this language.
		/// </summary>
		private LanguageValue[] values = new LanguageValue[0];
		/// <summary>
		/// Gets or sets the values of this language.
		/// </summary>
		[XmlElement("Value")]
		public LanguageValue[] Values
		{
			// Never returns null, so GetValue and callers can enumerate without checking.
			get
			{
				if (values != null)
					return values;
				else
					return new LanguageValue[] { };
			}
			set
			{
				// A null assignment, including from the XML reader, is replaced by an empty array.
				values = value ?? new LanguageValue[] { };
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the language value for the given name.
		/// </summary>
		/// <param name="name">The name of the value to get.</param>
		/// <returns>The language value with the given name; otherwise null.</returns>
		public LanguageValue GetValue(string name)
		{
			// Names are compared exactly and case-sensitively. With duplicate names the first
			// entry wins, and a missing name gives null.
			return Values.FirstOrDefault(item => item.Name == name);
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Loads a language data from a XML file.
		/// </summary>
		/// <param name="bytes">The content of the XML file.</param>
		/// <returns>The loaded language data.</returns>
		public static LanguageData Load(byte[] bytes)
		{
			// After deserialization, Values is already non-null thanks to the property guard, so
			// the result always has an array to search.
			LanguageData data = XmlUtils.FromXml<LanguageData>(bytes);
			if (data.Values == null)
				data.Values = new LanguageValue[] { };

			return data;
		}

		/// <summary>
		/// Loads a language data from a XML file.
		/// </summary>
		/// <param name="filePath">The Xml file path.</param>
		/// <returns>The loaded language data.</returns>
		public static LanguageData Load(string filePath)
		{
			LanguageData data = XmlUtils.FromXml<LanguageData>(filePath);
			if (data.Values == null)
				data.Values = new LanguageValue[] { };

			return data;
		}

		/// <summary>
		/// Saves the language data to a XML file.
		/// </summary>
		/// <param name="filePath">The XML file path.</param>
		public void Save(string filePath)
		{
			// XmlSerializer leaves out the Name attribute when it equals the empty DefaultValue.
			XmlUtils.ToXml(this, filePath);
		}

		#endregion
	}

	/// <summary>
	/// A language value with a name and its text.
	/// </summary>
	public class LanguageValue
	{
		#region Properties

		/// <summary>
		/// Gets or sets the name of the value.
		/// </summary>
		[XmlAttribute]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the text of the value.
		/// </summary>
		[XmlText]
		public string Text { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of a <see cref="LanguageValue"/> class.
		/// </summary>
		public LanguageValue() {}

		/// <summary>
		/// Initializes a new instance of a <see cref="LanguageValue"/> class.
		/// </summary>
		/// <param name="name">The name of the value.</param>
		/// <param name="text">The text of the value.</param>
		public LanguageValue(string name, string text)
		{
			// Either argument may be null; both are stored as given.
			Name = name;
			Text = text;
		}

		#endregion

		#region Override Methods

		/// <inheritdoc/>
		public override string ToString()
		{
			// Null parts concatenate as empty, so a value with no text prints as "Name=".
			return Name + "=" + Text;
		}

		#endregion
	}
}
