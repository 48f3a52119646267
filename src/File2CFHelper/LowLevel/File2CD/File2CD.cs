/*
 * Gives XmlSerializer the XML shape of a 2CD file: a root element named Header whose scalar fields
 * are attributes and whose sections are wrapper elements with one child per record. file2CDIO
 * reads and writes these classes, and the high-level File2CD maps them to dictionaries.
 */
using System.Xml.Serialization;

namespace File2CFHelper.LowLevel.File2CD
{
	[System.Xml.Serialization.XmlRootAttribute("Header", IsNullable=false)]  
	public class File2CD  
	{
		[ XmlAttribute("FILENAME2CF")]
		public string	FILENAME2CF;

		[ XmlAttribute("VERSION2CF")]
		public byte		VERSION2CF;
		
		[ XmlArray("AccessLevels", IsNullable=true) ]
		public AccessLevel[]  ACCESSLEVELS;
		
		[ XmlArray("Categories", IsNullable=true) ]
		public Category[]  CATEGORIES;
		
		[ XmlArray("Variables", IsNullable=true) ]
		public Variable[] VARIABLES;
		
		[ XmlArray("WatchGroups", IsNullable=true) ]
		public WatchGroup[] WATCHGROUPS;
		
		[ XmlArray("Setups", IsNullable=true) ]
		public Setup[]  SETUPS;

		[ XmlArray("Conditions", IsNullable=true) ]
		public Condition[] CONDITIONS;

		[ XmlArray("Customs", IsNullable=true) ]
		public Custom[] CUSTOMS;

		/// <summary>
		/// With no XML attribute on it, XmlSerializer handles Filled as a child element;
		/// file2CDIO.ReadFile sets it true after a successful read.
		/// </summary>
		public bool		Filled;
	}

	public class AccessLevels
	{
		[ XmlArray("AccessLevels")]
		public AccessLevel[] ACCESSLEVEL;
	}

	public class AccessLevel
	{
		[ XmlAttribute("NAME")]
		public string NAME;

		[ XmlAttribute("PASSWORD")]
		public string PASSWORD;

		/// <summary>
		/// Stored under the attribute name ACCESSLEVEL, the same name Variable uses.
		/// </summary>
		[ XmlAttribute("ACCESSLEVEL")]
		public int LEVEL;
	}

	public class Category
	{
		[ XmlAttribute("NAME")]
		public string NAME;

		[ XmlAttribute("HIDE")]
		public bool HIDE;

		[ XmlArray("Variables", IsNullable=true) ]
		public  Variable[] VARIABLES;

	}

	/// <summary>
	/// One record type serves category entries, top-level variables and watch-group entries, each
	/// using a different subset; the int attributes are written even when unset, as 0.
	/// </summary>
	public class Variable
	{
		[ XmlAttribute("NAME")]
		public string NAME;
		
		[ XmlAttribute("WATCH")]
		public int WATCH;

		[ XmlAttribute("LOG")]
		public int LOG;

		[ XmlAttribute("GRAPH")]
		public int GRAPH;

		[ XmlAttribute("ACCESSLEVEL")]
		public int ACCESSLEVEL;

		[ XmlAttribute("EVENT")]
		public int EVENT;
		
		[ XmlAttribute("NOTE")]
		public string NOTE;
	}

	public class WatchGroup
	{
		[ XmlAttribute("NAME")]
		public string NAME;

		[ XmlArray("Variables", IsNullable=true) ]
		public Variable[] VARIABLES;
		
	}

	public class Setup
	{
		[ XmlAttribute("NAME")]
		public string NAME;

		/// <summary>
		/// Items are named Variable instead of the default SetupVariable element name.
		/// </summary>
		[ XmlArray("Variables", IsNullable=true), XmlArrayItem("Variable")  ]
		public SetupVariable[] VARIABLES;
		
	}

	public class Condition
	{
		[ XmlAttribute("NAME")]
		public string NAME;

		[ XmlAttribute("VAR1")]
		public string VAR1;

		[ XmlAttribute("OP")]
		public int OP;

		[ XmlAttribute("VAR2A")]
		public string VAR2A;

		[ XmlAttribute("VAR2B")]
		public string VAR2B;

		[ XmlAttribute("CONST_A")]
		public double CONST_A;

		[ XmlAttribute("CONST_B")]
		public double CONST_B;
	}

	public class SetupVariable
	{
		[ XmlAttribute("NAME")]
		public string NAME;

		[ XmlAttribute("VALUE")]
		public double VALUE;
		
		/// <summary>
		/// Cast to and from VisibilityOption by the high-level File2CD.
		/// </summary>
		[ XmlAttribute("VISIBILITY")]
		public int VISIBILITY;
	}


	public class Custom
	{
		[ XmlAttribute("APP")]
		public string APP;

		[ XmlAttribute("NAME")]
		public string NAME;

		[ XmlAttribute("VALUE")]
		public string VALUE;
	}
}
