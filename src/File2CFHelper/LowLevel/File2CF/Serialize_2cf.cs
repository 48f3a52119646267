/*
 * Reads and writes File2CF objects as XML and answers lookups on its rule list by name. ReadFile
 * attaches handlers that print unknown XML nodes, attributes and elements, and unreferenced
 * objects, to the console. Each static helper scans every rule in VARIABLE_RULES.RULES. When
 * several rules share a name, the string lookups keep the last match; get_num_params gives the
 * count a caller needs to size the array that get_params_type fills.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;  

namespace File2CFHelper.LowLevel.File2CF
{
	public class Serialize_2cf
	{
		/// <summary>
		/// Public byte codes in five groups, each numbered from 0.
		/// </summary>
		public const byte VAR_TYPE_ANALOG  = 0x00;
		public const byte VAR_TYPE_INTEGER = 0x01;
		public const byte VAR_TYPE_DIGITAL = 0x02;

		public const byte VAR_READ_ONLY   = 0x00;
		public const byte VAR_READ_WRITE  = 0x01;

		public const byte VAR_ACCESS_RESERVED  = 0x00;
		public const byte VAR_ACCESS_OEM       = 0x01;
		public const byte VAR_ACCESS_SERVICE   = 0x02;
		public const byte VAR_ACCESS_USER      = 0x03;

		public const byte VAR_UNSIGNED = 0x00;
		public const byte VAR_SIGNED   = 0x01;

		public const byte VAR_VOLATILE    = 0x00;
		public const byte VAR_PERMANENTE  = 0x01;

		public Serialize_2cf()  
		{  
		}

		public void ReadFile(string filename, ref File2CF object_file)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(File2CF));  
	 
			//event handlers to trap unknown elements/attributes  
			serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
			serializer.UnknownAttribute +=  
				new XmlAttributeEventHandler(serializer_UnknownAttribute);
			serializer.UnknownElement += new XmlElementEventHandler(serializer_UnknownElement);
			serializer.UnreferencedObject += new UnreferencedObjectEventHandler(serializer_UnreferencedObject);
	
			// use fully qualified file name in next line,   
			//or make sure that default directory = executable directory  
			FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);  

			try
			{
				// deserialize contents of file to a File2CF object instance  
				object_file = (File2CF)serializer.Deserialize(fs);
			}
			catch(System.Exception)
			{
				// Because object_file is a ref parameter, the caller's variable is set to null
				// before the exception is rethrown.
				object_file=null;
				throw;
			}
			finally
			{
				fs.Close();
			}
			object_file.Filled = true;
		}

		public void WriteFile(string filename, File2CF object_file)
		{
			TextWriter textWriter = new StreamWriter(filename);  
	 
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(File2CF));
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

		// very useful for debugging ...  
		protected void serializer_UnknownNode(object sender, XmlNodeEventArgs e)  
		{  
			Console.WriteLine("Unknown Node:" + e.Name + "\t" + e.Text);  
		}
		 
		protected void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e) 
		{
			System.Xml.XmlAttribute attr = e.Attr;
			Console.WriteLine("Unknown attribute " + attr.Name + "='" + attr.Value + "'");
		}
		 
		private void serializer_UnknownElement(object sender, XmlElementEventArgs e) 
		{
			System.Xml.XmlElement elem = e.Element;
			Console.WriteLine("Unknown element " + elem.Name + "='" + elem.Value + "'");
		}
		 
		private void serializer_UnreferencedObject(object sender, UnreferencedObjectEventArgs e) 
		{
			Console.WriteLine("Unreferenced Object ID:" + e.UnreferencedId + 
				" Obj:" + e.UnreferencedObject.ToString());
		}

		public static void get_return_type(File2CF object_file, string function_name, ref string return_type)
		{
			// With no match, return_type keeps the caller's value.
			foreach(RULE r in object_file.VARIABLE_RULES.RULES)
			{
				if(r.NAME == function_name)
				{
					return_type = r.RETURN_TYPE.ToString();
				}
			}
		}

		public static void get_functionName(File2CF object_file, string rule_name, ref string function_name)
		{
			string code="";

			foreach(RULE r in object_file.VARIABLE_RULES.RULES)
			{
				if(r.NAME == rule_name)
				{
					code = r.CODE.ToString();
				}
			}
			// For CODE "int foo(int a)", cutting at the first '(' gives "int foo" and the text
			// after the last space gives "foo"; with no space LastIndexOf is -1, so "foo(x)" gives
			// "foo". CODE must contain '(' or Substring throws.
			if(code.Length > 0)
			{
				// remove params
				code = code.Substring(0, code.IndexOf("("));
				// remove return type
				function_name = code.Substring(code.LastIndexOf(" ")+1);
			}
			else
			{
				// Empty when no rule matches or the matched CODE is empty.
				function_name = "";
			}
		}

		/// <summary>
		/// Parameters of every rule with this name are added up; 0 when none match.
		/// </summary>
		public static short get_num_params(File2CF object_file, string function_name)
		{
			short num = 0x00;

			foreach(RULE r in object_file.VARIABLE_RULES.RULES)
			{
				if(r.NAME == function_name)
				{
					foreach(RULE_PARAM rp in r.RULE_PARAMS)
					{
						num++;
					}
				}
			}
			return(num);
		}

		/// <summary>
		/// param_type must already have a slot for each parameter of the matched rule, for example
		/// sized with get_num_params, or the write throws IndexOutOfRangeException.
		/// </summary>
		public static void get_params_type(File2CF object_file, string function_name, ref string[] param_type)
		{
			foreach(RULE r in object_file.VARIABLE_RULES.RULES)
			{
				if(r.NAME == function_name)
				{
					// Restarts at 0 for each match, so a later rule with the same name overwrites
					// from the first slot.
					int i=0;

					foreach(RULE_PARAM rp in r.RULE_PARAMS)
					{
						param_type[i] = rp.TYPE;
						i++;
					}
				}
			}
		}
	}
}
