using System.IO;
using System.Xml.Serialization;

namespace File2CFHelper.LowLevel.File2CT
{
	/// <summary>
	/// Class File2CT - Root class of File 2CT Structure
	/// </summary>

	[XmlRoot("FILE_2CT", IsNullable = false)]
	public class File2CT
	{
		[XmlElement(IsNullable = false)]
		public Header HEADER;

		[XmlElement]
		public LANGUAGES_DEFINITION LANGUAGES_DEFINITION;

		public bool Filled = false;
	}

	public class Header
	{
		/// <summary>
		/// Version of file.
		/// </summary>
		[XmlAttribute]
		public string SCHEMA_VERSION;

		/// <summary>
		/// Name of file generator.
		/// </summary>
		[XmlAttribute]
		public string GENERATOR;
	}

	public class LANGUAGES_DEFINITION
	{
		[XmlAttribute]
		public string ISO_NAME_DEFAULT;

		[XmlArray("LANGUAGES")]
		public LANGUAGE[] LANGUAGES;
	}

	public class LANGUAGE
	{
		/// <summary>
		/// ISO code of language (en-En, it-It, etc)
		/// </summary>
		[XmlAttribute]
		public string ISO_NAME;

		[XmlArray("LANGUAGE_DESCRIPTION_KEYS")]
		public LANGUAGE_DESCRIPTION_KEY[] LANGUAGE_DESCRIPTION_KEYS;
	}

	public class LANGUAGE_DESCRIPTION_KEY
	{
		[XmlAttribute]
		public string NAME;

		[XmlArray("TRANSLATIONS")]
		public TRANSLATION[] TRANSLATIONS;

		/// <summary>
		/// Private version of translation list: do not use "Translations" to gather data information: use this
		/// De Serializer can't work with substitution fields using the same name of arrays.
		/// </summary>
		[XmlArray("TRANSLATION_ITEMS", IsNullable = true)]
		public TRANSLATION[] TRANSLATION_ITEMS;
	}

	public class TRANSLATION
	{
		[XmlAttribute]
		public string COMMENT = "";

		[XmlAttribute]
		public string DESCRIPTION = "";

		[XmlAttribute]
		public string SHORT_DESCRIPTION = "";

		[XmlAttribute]
		public string LONG_DESCRIPTION = "";

		[XmlAttribute]
		public int ORDER;
	}
}

namespace File2CFHelper.LowLevel.File2CT
{
	public static class file2CTIO
	{
		public static void WriteFile(string filename, File2CT object_file)
		{
			TextWriter textwriter = new StreamWriter(filename);
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(File2CT));
				serializer.Serialize(textwriter, object_file);
			}
			catch (System.Exception)
			{
				object_file = null;
				throw;
			}
			finally
			{
				textwriter.Close();
			}
		}

		public static void ReadFile(string filename, ref File2CT object_file)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(File2CT));
			FileStream FileStreamA = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				object_file = (File2CT)serializer.Deserialize(FileStreamA);
			}
			finally
			{
				FileStreamA.Close();
			}
			object_file.Filled = true;
		}
	}
}
