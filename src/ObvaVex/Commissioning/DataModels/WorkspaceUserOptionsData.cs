/*
 * Maps a workspace's chart options to XML: a "Workspace" root holding "Charts", which lists chart
 * parameter names under "Parameters".
 */
using System.Xml;
using System.Xml.Serialization;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.DataModels
{
	[XmlRoot("Workspace")]
	public class WorkspaceUserOptionsData
	{
		[XmlRoot("Charts")]
		public class ChartsUserOptionsData
		{
			[XmlRoot("Parameter")]
			public class ChartParameter
			{
				[XmlAttribute]
				public string Name;
			}
			[XmlArray("Parameters")]
			[XmlArrayItem("Parameter")]
			public ChartParameter [] Parameters = new ChartParameter[0];
		}

		public ChartsUserOptionsData Charts = new ChartsUserOptionsData();

		public System.Xml.Linq.XElement ToXml() => XmlUtils.ToXml(this);
	}
}
