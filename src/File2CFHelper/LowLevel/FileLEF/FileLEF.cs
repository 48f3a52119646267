/*
 * Defines the XML layout of a LEF log-description file and converts it to and from files with
 * XmlSerializer. The FileLEF root holds a header and a log description, whose LOG entries list
 * variables, events and a sampling frequency; fileLEFIO reads or writes the whole tree in one
 * call.
 */
using System.IO;
using System.Xml.Serialization;

namespace File2CFHelper.LowLevel.FileLEF
{
	/// <summary>
	/// Class FileLEF - Root class of File LEF Structure
	/// </summary>
	[XmlRoot("FILE_LEF", IsNullable = false)]
	public class FileLEF
	{
		[XmlElement]
		public Header HEADER;

		[XmlElement]
		public Log_Description LOG_DESCRIPTION;
	}

	public class Header
	{
		/// <summary>
		/// Version of file.
		/// </summary>
		[XmlAttribute]
		public string SCHEMA_VERSION;
	}

	public class Log_Description
	{
		[XmlAttribute]
		public string LOG_SIZE;

		[XmlArray("LOGS")]
		public LOG[] LOGS;
	}

	public class LOG
	{
		[XmlAttribute]
		public string LOG_NAME;

		[XmlAttribute]
		public string LOG_TYPE;

		/// <summary>
		/// A ushort attribute, so a value above 65535 or below 0 in the XML makes deserialization
		/// throw.
		/// </summary>
		[XmlAttribute]
		public ushort NUM_GUARANTEED_RECORD;

		[XmlAttribute]
		public int STORED_MEMORY;

		[XmlArray("VARIABLES")]
		public VARIABLE[] VARIABLES;

		[XmlArray("EVENTS")]
		public EVENT[] EVENTS;

		[XmlElement]
		public FREQ FREQUENCY;
	}

	public class VARIABLE
	{
		[XmlAttribute]
		public string VAR_NAME;

		[XmlAttribute]
		public ushort VAR_CODE;
	}

	public class EVENT
	{
		[XmlAttribute]
		public string EVENT_NAME;

		[XmlAttribute]
		public ushort EVENT_CODE;
	}

	public class FREQ
	{
		[XmlAttribute]
		public int SAMPLE_TIME;

		[XmlAttribute]
		public int TOTAL_TIME;

		[XmlAttribute]
		public string STOP_EVENT_NAME;
	}
}

namespace File2CFHelper.LowLevel.FileLEF
{
	public static class fileLEFIO
	{
		public static void WriteFile(string filename, FileLEF object_file)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(FileLEF));
				// StreamWriter creates or overwrites the file; the using block disposes it even if
				// Serialize throws, which can leave a partly written file behind.
				using (TextWriter textwriter = new StreamWriter(filename))
				{
					serializer.Serialize(textwriter, object_file);
					textwriter.Close();
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// object_file is replaced only when deserialization succeeds; on any failure the exception
		/// propagates and the caller's reference keeps its old value.
		/// </summary>
		public static void ReadFile(string filename, ref FileLEF object_file)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(FileLEF));
				using (FileStream FileStreamA = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					object_file = (FileLEF)serializer.Deserialize(FileStreamA);
					FileStreamA.Close();
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}
	}
}
