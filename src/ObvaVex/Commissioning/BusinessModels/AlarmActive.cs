/*
 * Holds an active alarm's name and code as plain strings, and Save copies both into a new
 * data-model object.
 */
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;

namespace ObvaVex.Commissioning.BusinessModels
{
	public class AlarmActive
	{
		public string Name { get; set; }
		public string Code { get; set; }

		public AlarmActiveData Save()
		{
			return new AlarmActiveData()
			{
				Name = Name,
				Code = Code 
			};
		}
	}
}
