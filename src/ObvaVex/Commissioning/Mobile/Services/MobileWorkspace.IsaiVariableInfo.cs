/*
 * Builds ParameterInfo descriptions of ISAI variables from the parsed project data in tmpResult.
 * Type and unit come from the main file items, names from isai_ext, alarm flags from isai_alm, and
 * categories and limits from cfield. Units pass through the conversion zone chosen by
 * applicaOptionalSection.UnityOfMeasurement, or zone 0 when that section is absent.
 */
using Pribero.Compiler.DataModel;
using CsvHelper;
using CsvHelper.Configuration;
using File2CFHelper;
using ObvaVex.Commissioning.Mobile.Cpco;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Targeting;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Utils;
using System.Net.Http;
using ObvaVex.Commissioning.Services;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using System.Reactive.Subjects;

namespace ObvaVex.Commissioning.Mobile.Services
{
	/// <summary>
	/// Workspace class.
	/// </summary>
	public partial class MobileWorkspace : WorkspaceDesignerViewModel
	{
		#region Private Methods

		private ParameterInfo GetVariableInfo(ISAI_LogVarT var)
		{
			// When no main item matches, item is null, so the type falls back to the default
			// ISAI_VarTypeT and the unit lookup uses _EU.
			var item = tmpResult.isai_main?.Items?.FirstOrDefault(item => item.id == var.varId);

			var parameter = new ParameterInfo()
			{
				DataKind = CpcoUtils.GetVarType(item?.type ?? default(ISAI_VarTypeT)),
				Name = tmpResult.isai_ext?.e?.FirstOrDefault(e => e.varId == var.varId)?.n,
				ISAI_UoM = (long?)(ObvaVex.Commissioning.Services.ISAIConversionService.Zones.TryGetValue((ISAI_UoMZoneIndexT)(applicaOptionalSection?.UnityOfMeasurement ?? 0), out var uomZone) &&
						  uomZone.TryGetValue(item?.uom ?? Pribero.Compiler.DataModel.ISAI_VarUoMT._EU, out var convItem)
						  ? convItem.To
						  : item?.uom)
			};

			return parameter;
		}

		private ParameterInfo GetVariableInfo(ISAI_MainFileItemT item)
		{
			var parameter = new ParameterInfo()
			{
				DataKind = CpcoUtils.GetVarType(item?.type ?? default(ISAI_VarTypeT)),
				ReadOnly = item.w == Pribero.Compiler.DataModel.IsaiBoolT.True,
				Attributes = 512u,
				Name = tmpResult.isai_ext?.e?.FirstOrDefault(e => e.varId == item.id)?.n,
				ISAI_UoM = (long)(ObvaVex.Commissioning.Services.ISAIConversionService.Zones.TryGetValue((ISAI_UoMZoneIndexT)(applicaOptionalSection?.UnityOfMeasurement ?? 0), out var uomZone) &&
						  uomZone.TryGetValue(item?.uom ?? Pribero.Compiler.DataModel.ISAI_VarUoMT._EU, out var convItem)
						  ? convItem.To
						  : item?.uom)
			};

			if (tmpResult.isai_alm?.Items?.FirstOrDefault(a => a.actId == item.id) != null)
			{
				// An alarm whose actId equals this variable's id ORs in 16384u and keeps 512u, so
				// Attributes becomes 16896u.
				parameter.Attributes = parameter.Attributes | 16384u;
			}

			var cfieldVar = tmpResult.cfield?.vars.v.FirstOrDefault(variable => variable.id == item.id);
			if (cfieldVar != null)
			{
				var categories = new List<string>();
				// A category id with no matching name adds null, which string.Join below writes as
				// an empty entry.
				cfieldVar.cat?.ForEach(c => categories.Add(tmpResult.cfield?.cats?.cat?.FirstOrDefault(cat => cat.id == c.id)?.n));

				// Min and Max each take the first non-blank source: a literal value, then the name
				// of the variable named by its id, then an IEEE hex string decoded as a float.
				if (!string.IsNullOrWhiteSpace(cfieldVar.minV))
				{
					parameter.Min = cfieldVar.minV;
				}
				else if (!string.IsNullOrWhiteSpace(cfieldVar.minId))
				{
					parameter.Min = tmpResult.isai_ext?.e?.FirstOrDefault(e => e.varId == cfieldVar.minId)?.n;
				}
				else if (!string.IsNullOrWhiteSpace(cfieldVar.minVIEEE))
				{
					// BitConverter reads the first four decoded bytes in the machine's byte order,
					// and ToString formats the result with the current culture.
					parameter.Min = BitConverter.ToSingle(hexStringToByteArray(cfieldVar.minVIEEE), 0).ToString();
				}

				if (!string.IsNullOrWhiteSpace(cfieldVar.maxV))
				{
					parameter.Max = cfieldVar.maxV;
				}
				else if (!string.IsNullOrWhiteSpace(cfieldVar.maxId))
				{
					parameter.Max = tmpResult.isai_ext?.e?.FirstOrDefault(e => e.varId == cfieldVar.maxId)?.n;
				}
				else if (!string.IsNullOrWhiteSpace(cfieldVar.maxVIEEE))
				{
					parameter.Max = BitConverter.ToSingle(hexStringToByteArray(cfieldVar.maxVIEEE), 0).ToString();
				}

				parameter.TagsString = string.Join($"{','}", categories);
			}

			return parameter;
		}

		#endregion Private Methods
	}
}
