/*
 * Reads and writes the low-level File2CD object as XML with XmlSerializer, closing the file in
 * finally blocks and letting every exception reach the caller.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace File2CFHelper.LowLevel.File2CD
{	
	public static class file2CDIO
	{
		public static void WriteFile(string filename, File2CD object_file)
		{
			// Opened before try, so a failure to open throws without reaching the finally.
			TextWriter textWriter = new StreamWriter(filename);  
	 
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(File2CD));  
				serializer.Serialize(textWriter, object_file); 
			}
			catch(System.Exception)
			{
				object_file=null;
			
				throw;
			}
			finally
			{
				textWriter.Close();
			}
		}

		public static void ReadFile(string filename, ref File2CD object_file)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(File2CD));  
	 
			FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);  
			try
			{
				object_file = (File2CD)serializer.Deserialize(fs);
			}
			finally
			{
				fs.Close();
			}
			// Set only after a successful deserialize, once the stream is closed.
			object_file.Filled = true;
		}
	}
}
