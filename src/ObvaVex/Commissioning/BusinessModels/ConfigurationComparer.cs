/*
 * Compares two configurations parameter by parameter, building a per-parameter result list and a
 * set of global status flags. Compare walks A's filtered parameters and pairs each with B's by
 * name, then adds B's filtered parameters that A lacks; any unpaired parameter clears
 * SameParameters. Filtering keeps only parameters present in the workspace that carry none of the
 * skip attributes, so a null workspace leaves the list empty. Type, CRC and, for two cloned
 * configurations, version, name and id flags are then set. The Result properties and
 * GetFilteredResult read the list by each entry's status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.BusinessModels
{
	/// <summary>
	/// Auiliar class to manages configuration parameters
	/// </summary>
	public class ConfigurationComparer
	{
		/// <summary>
		/// Each Compare replaces this list, so sequences taken from the Result properties before
		/// then keep reading the old list.
		/// </summary>
		List<ComparedParameter> result = new List<ComparedParameter>();

		public Configuration ConfigurationA { get; set; }
		
		public Configuration ConfigurationB { get; set; }

		public bool ReadOnlyA { get; set; }

		public bool ReadOnlyB { get; set; }

		/// <summary>
		/// Workspace parameters used to filter some parameters in results
		/// </summary>
		public IParametersManager Workspace { get; set; }
		/// <summary>
		/// Parameters whose workspace counterpart has any of these attributes are dropped from both
		/// passes.
		/// </summary>
		public ParameterAttributes [] SkipParsWithAttributes { get; set; }

		#region Result

		public IEnumerable<ComparedParameter> Result => result;

		public IEnumerable<ComparedParameter> ResultOnlyA => result.Where(p=>p.Status == ParameterCompareStatus.OnlyA);
		public IEnumerable<ComparedParameter> ResultOnlyB => result.Where(p=>p.Status == ParameterCompareStatus.OnlyB);
		public IEnumerable<ComparedParameter> ResultUnMatch => result.Where(p=>p.Status == ParameterCompareStatus.Unmatch);
		public IEnumerable<ComparedParameter> ResultMatch => result.Where(p=>p.Status == ParameterCompareStatus.Match);

		/// <summary>
		/// Everything present in A: its own parameters plus matches and mismatches, leaving out the
		/// OnlyB entries.
		/// </summary>
		public IEnumerable<ComparedParameter> ResultMasterA => result.Where(p=>p.Status == ParameterCompareStatus.OnlyA || p.Status == ParameterCompareStatus.Match || p.Status == ParameterCompareStatus.Unmatch);

		#endregion

		/// <summary>
		/// Get global comparer status
		/// </summary>
		public CompareStatus Status { get; private set; }

		/// <summary>
		/// Compare sets SameParameters first and may only clear it; every other flag may only be
		/// set. Compare never sets SameApp.
		/// </summary>
		[Flags]
		public enum CompareStatus : uint
		{
			SameCRC = 1,
			SameCommissioningCRC = 1 << 1,
			SameType = 1 << 2,
			SameBootLoaderVersion = 1 << 3,
			SameFirmwareVersion = 1 << 4,
			SameApp = 1 << 5,
			SameAppName = 1 << 6,
			SameAppId = 1 << 7,
			SameAppVersion = 1 << 8,
			SameParameters = 1 << 9
		}

		/// <summary>
		/// Stores the arguments in the properties so the parameterless Compare can be rerun later
		/// with the same inputs.
		/// </summary>
		public bool Compare(Configuration configurationA, Configuration configurationB, bool readOnlyA, bool readOnlyB, IParametersManager workspace, params ParameterAttributes [] skipParsWithAttributes)
		{
			ConfigurationA = configurationA;
			ConfigurationB = configurationB;
			ReadOnlyA = readOnlyA;
			ReadOnlyB = readOnlyB;
			Workspace = workspace;
			SkipParsWithAttributes = skipParsWithAttributes;

			return Compare();
		}

		/// <summary>
		/// Both configurations must be set, while Workspace may be null. The method returns true
		/// whenever it does not throw.
		/// </summary>
		public bool Compare()
		{
			Status = 0;
			this.result = new List<ComparedParameter>();
			SetStatus(CompareStatus.SameParameters);

			foreach(var parA in FilterParameters(ConfigurationA.Parameters, Workspace, SkipParsWithAttributes))
			{
				// Pairing uses the first B parameter with the same name, so a duplicate name in B
				// pairs only with its first entry.
				ConfigurationParameter parB = ConfigurationB.Parameters.FirstOrDefault(p => p.Name == parA.Name);

				result.Add(new ComparedParameter(parA, parB, ReadOnlyA, ReadOnlyB));

				if(parB == null)
					ResetStatus(CompareStatus.SameParameters);
			}

			// This pass adds only B's parameters absent from A, so each matched pair appears once.
			foreach(var parB in FilterParameters(ConfigurationB.Parameters, Workspace, SkipParsWithAttributes))
			{
				ConfigurationParameter parA = ConfigurationA.Parameters.FirstOrDefault(p => p.Name == parB.Name);

				if(parA == null)
				{
					result.Add(new ComparedParameter(parA, parB, ReadOnlyA, ReadOnlyB));
					ResetStatus(CompareStatus.SameParameters);
				}
			}

			if(ConfigurationA.Type == ConfigurationB.Type)
				SetStatus(CompareStatus.SameType);

			var app1 = ConfigurationA.Info;
			var app2 = ConfigurationB.Info;

			// If either Info is null, none of the CRC, version, name or id flags is set.
			if(app1 != null && app2 != null)
			{
				if(app1.Crc == app2.Crc)
					SetStatus(CompareStatus.SameCRC);

				if(app1.CommissioningCrc == app2.CommissioningCrc)
					SetStatus(CompareStatus.SameCommissioningCRC);

				// Version, name and id are compared only when both sides are cloned; e.g. equal
				// Crc with B not cloned sets SameCRC but leaves SameAppName clear.
				if(ConfigurationA.Type == ConfigurationType.Cloned && ConfigurationB.Type == ConfigurationType.Cloned)
				{
					if(app1.BootloaderVersion == app2.BootloaderVersion)
						SetStatus(CompareStatus.SameBootLoaderVersion);

					if(app1.FirmwareVersion == app2.FirmwareVersion)
						SetStatus(CompareStatus.SameFirmwareVersion);

					if(app1.Name == app2.Name)
						SetStatus(CompareStatus.SameAppName);

					if(app1.Version == app2.Version)
						SetStatus(CompareStatus.SameAppVersion);

					if(app1.Guid == app2.Guid)
						SetStatus(CompareStatus.SameAppId);
				}
			}

			return true;
		}

		/// <summary>
		/// Filter parameters due to theirs attributes
		/// </summary>
		private IEnumerable<ConfigurationParameter>FilterParameters(IEnumerable<ConfigurationParameter>parameters, IParametersManager workspace, params ParameterAttributes [] attributes)
		{
			// Each parameter is looked up in the workspace by name; a null workspace or an unknown
			// name drops it.
			return parameters.Where(p =>
			{
				if(workspace == null)
					return false;

				Parameter workspacePar = workspace.Parameters.FirstOrDefault(parameter => parameter.Name == p.Name);

				if(workspacePar == null)
					return false;

				if(attributes != null)
				{
					foreach(var at in attributes)
					{
						if(workspacePar.HasAttribute(at))
							return false;
					}
				}

				return true;
			});
		}

		void SetStatus(CompareStatus statusFlag)
		{
			Status |= statusFlag;
		}

		void ResetStatus(CompareStatus statusFlag)
		{
			Status &= ~statusFlag;
		}

		/// <summary>
		/// The flags are combined with OR, e.g. match and onlyA give Match and OnlyA entries. With
		/// all flags false the sequence is empty. It is evaluated lazily over the current list.
		/// </summary>
		public IEnumerable<ComparedParameter> GetFilteredResult(bool match, bool unmatch, bool onlyA, bool onlyB)
		{
			return result.Where(p=>
			{
				if(match && p.Status == ParameterCompareStatus.Match)
					return true;

				if(unmatch && p.Status == ParameterCompareStatus.Unmatch)
					return true;

				if(onlyA && p.Status == ParameterCompareStatus.OnlyA)
					return true;

				if(onlyB && p.Status == ParameterCompareStatus.OnlyB)
					return true;

				return false;
			});
		}
	}
}
