/*
 * Holds an alarm's numeric id together with the parameters that carry its code, timestamp and
 * status.
 */
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Components.Entities;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.BusinessModels
{
	public class Alarm
	{
		public int Id { get; set; }
		public Parameter Code { get; set; }
		public Parameter TimeStamp { get; set; }
		public Parameter Status { get; set; }
	}
}
