/*
 * Holds a named configuration's parameter values and converts it to and from its data model. The
 * constructor copies name, info and type, and falls back to the workspace info when none is
 * stored. It keeps only stored parameters that the workspace knows, parsing each value with that
 * workspace parameter's data kind. Save writes back each parameter that has no errors as a
 * formatted value, adding Info only for cloned configurations.
 */
using System;
using ObvaVex.Components.Entities;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.BusinessModels
{
	public class Configuration : ParametersManager<ConfigurationParameter>
	{
		ApplicationInfo info;
		string name;
		DataModels.ConfigurationType type;

		public ApplicationInfo Info
		{
			get => info;
			set => SetProperty(ref info, value);
		}

		public string Name
		{
			get => name;
			set => SetPropertyModified(ref name, value);
		}

		public DataModels.ConfigurationType Type
		{
			get => type;
			set => SetProperty(ref type, value);
		}

		public bool AutoStart { get; set; }

		public Configuration(DataModels.ConfigurationData configurationData, Workspace workspace)
		{
			Name = configurationData.Name;
			Info = configurationData.Info;
			Type = configurationData.Type;

			if(Info == null)
			{
				if(workspace?.Info != null)
					Info = workspace.Info;
			}

			foreach(var item in configurationData.Parameters)
			{
				// With a null workspace no stored parameter is found, so the configuration starts
				// with none.
				Parameter originalParameter = workspace?.GetParameter(item.Name);

				if(originalParameter != null)
				{
					ConfigurationParameter par = new ConfigurationParameter(originalParameter);
					par.ValueUnion = Parameter.ParseValue(item.Value, originalParameter.DataKind);
					AddParameter(par);
				}
			}
		}

		public DataModels.ConfigurationData Save()
		{
			System.Collections.Generic.List<DataModels.ParameterData> parametersData = new System.Collections.Generic.List<DataModels.ParameterData>();
			foreach(var par in Parameters)
			{
				// Parameters flagged with errors are left out of the saved data.
				if(!par.ObjectHasErrors)
					parametersData.Add(new DataModels.ParameterData() { Name = par.Name, Value = Parameter.FormatValue(par.ValueUnion, par.DataKind), ValueSpecified = true });
			}

			var configurationData = new DataModels.ConfigurationData()
			{
				Name = Name,
				Type = Type,
				Parameters = parametersData.ToArray()
			};

			if(Type == DataModels.ConfigurationType.Cloned)
			{
				//If the configuration is a cloned configuration, the data is relevant to generate a proper binary
				configurationData.Info = Info;
			}

			return configurationData;
		}
	}
}
