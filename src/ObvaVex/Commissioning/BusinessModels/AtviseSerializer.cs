/*
 * Builds an export item tree from a workspace. Each parameter that has at least one of the
 * requested channels and lacks the fault-clear attribute becomes a named, typed item. All such
 * items go under a single type named after the workspace. Data kinds are mapped to type name
 * strings, and a kind with no mapping throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.BusinessModels
{
	public static class AtviseSerializer
	{
		public static AtviseRootItem Serialize(Workspace workspace, IList<string> channels)
		{
			var atviseItems = new List<AtviseItem>();

			foreach(Parameter par in workspace.Parameters)
			{
				// Keeps only the parameter's channels that are in the requested list; a parameter
				// with null channels yields null here and is skipped.
				var parChannels = par.Channels?.Where(item => channels.Contains(item))?.ToList();

				if(parChannels != null && parChannels.Any())
				{
					// The name is the trimmed description plus a space, the kept channels joined
					// by underscores, " | ", then the parameter name; e.g. description "Speed",
					// channels A and B and name P1 give "Speed A_B | P1".
					StringBuilder name = new StringBuilder();

					if(!par.Attributes.Contains(ParameterAttributes.GetFaultClear))
					{
						if(!string.IsNullOrEmpty(par.Description))
							name.Append(par.Description.Trim()).Append(" ");

							name.Append(string.Join("_", parChannels));
						name.Append(" | ");
						name.Append(par.Name);

						atviseItems.Add(new AtviseItem()
						{
							Name = name.ToString(),
							Type = ToAtviseType(par.DataKind)
						});
					}
				}
			}

			// The root gets one item whose value is "#" plus the workspace name, and one type that
			// carries every collected item.
			return new AtviseRootItem()
			{
				Items = new AtviseItem[] { new AtviseItem("$dev$", "#" + workspace.Name) },
				Types = new AtviseType[]
						{
							new AtviseType()
							{
								Name = workspace.Name,
								Items = atviseItems.ToArray()
							}
						}
			};
		}

		/// <summary>
		/// Kinds are tested in this order with MatchWith. BASIC_FLOAT yields "string", the same as
		/// the ASCII kinds, and a kind matching none of the checks throws ApplicationException.
		/// </summary>
		static string ToAtviseType(DataKind dataKind)
		{
			if(dataKind.MatchWith(DataKind.INT | DataKind.UINT))
				return "number";
			else if(dataKind.MatchWith(DataKind.ASCII | DataKind.ASCII_NULL_ENDED))
				return "string";
			else if(dataKind.MatchWith(DataKind.BOOL))
				return "boolean";
			else if(dataKind.MatchWith(DataKind.BASIC_FLOAT))
				return "string";

			throw new System.ApplicationException(string.Format("{0} not managed", dataKind));
		}
	}
}
