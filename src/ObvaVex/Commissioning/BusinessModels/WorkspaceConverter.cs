using System;
using System.Linq;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Converts the commissioning info of an application (.stc) to workspace data and back.
    /// </summary>
    /// <remarks>
    /// The commissioning info holds the attributes of a parameter as 32 flags: these are the system attributes,
    /// the ones the application defines. The other attributes are kept by the workspace and its profiles.
    /// </remarks>
    public static class WorkspaceConverter
    {
        #region Fields
        /// <summary>
        /// Attributes the workspace author assigns, kept when the application is updated.
        /// </summary>
        private static readonly ParameterAttributes[] WorkspaceAttributes = new[]
        {
            ParameterAttributes.Cloneable,
            ParameterAttributes.Configurable,
            ParameterAttributes.Password,
            ParameterAttributes.System,
            ParameterAttributes.NetworkVisibility,
            ParameterAttributes.DateSet,
            ParameterAttributes.DateTrigger,
            ParameterAttributes.DateTimeZone,
            ParameterAttributes.AlarmMasterReset,
            ParameterAttributes.LogAlarmReset,
            ParameterAttributes.LegacyDateTime,
            ParameterAttributes.Alarm,
            ParameterAttributes.WarmFix,
            ParameterAttributes.ColdFix,
            ParameterAttributes.Grouped,
            ParameterAttributes.WizardDescription,
            ParameterAttributes.WizardGroup,
            ParameterAttributes.Lock,
            ParameterAttributes.Bypass,
            ParameterAttributes.Subsystem
        };
        #endregion

        #region Methods
        /// <summary>
        /// Creates the workspace data of an application.
        /// </summary>
        /// <param name="commissioningInfo">The commissioning info of the application.</param>
        /// <param name="name">The workspace name; the application name when not given.</param>
        /// <param name="languages">The languages.</param>
        /// <param name="profiles">The profiles.</param>
        /// <param name="configurations">The configurations.</param>
        /// <returns>The workspace data.</returns>
        public static WorkspaceData ToWorkspaceData(CommissioningInfo commissioningInfo, string name = null, LanguageData[] languages = null, ProfileData[] profiles = null, ConfigurationData[] configurations = null)
        {
            return new WorkspaceData()
            {
                Name = name ?? commissioningInfo.Info?.Name,
                Info = commissioningInfo.Info,
                Parameters = commissioningInfo.Parameters.Select(item => ConvertParameter(item)).ToArray(),
                Layouts = commissioningInfo.Layouts,
                ModbusCommandsInfo = commissioningInfo.DeviceInfo?.ModbusCommands,
                Languages = languages ?? new LanguageData[0],
                Profiles = profiles ?? new ProfileData[0],
                Configurations = configurations ?? new ConfigurationData[0],
                Alarms = commissioningInfo.Alarms.Select(item => new AlarmData(item.Name)).ToArray(),
                AlarmsActive = commissioningInfo.AlarmsActive.Select(item => new AlarmActiveData(item.Name, item.Code)).ToArray()
            };
        }

        /// <summary>
        /// Creates the commissioning info of the application of a workspace.
        /// </summary>
        /// <param name="workspaceData">The workspace data.</param>
        /// <returns>The commissioning info.</returns>
        public static CommissioningInfo ToCommissiongInfo(WorkspaceData workspaceData)
        {
            var commissioningInfo = new CommissioningInfo()
            {
                Info = workspaceData.Info,
                Parameters = workspaceData.Parameters.Select(item => ConvertParameter(item)).ToArray(),
                Layouts = workspaceData.Layouts ?? new CommissioningLayoutInfo[0],
                Alarms = workspaceData.Alarms.Select(item => new ParametersAlarmInfo() { Name = item.Name }).ToArray(),
                AlarmsActive = workspaceData.AlarmsActive.Select(item => new ParametersAlarmActiveInfo() { Name = item.Name, Code = item.Code }).ToArray()
            };

            if (workspaceData.ModbusCommandsInfo != null)
                commissioningInfo.DeviceInfo.ModbusCommands = workspaceData.ModbusCommandsInfo;

            return commissioningInfo;
        }

        /// <summary>
        /// Converts a parameter of the commissioning info to parameter data.
        /// </summary>
        /// <param name="parameterInfo">The parameter of the commissioning info.</param>
        public static ParameterData ConvertParameter(ParameterInfo parameterInfo)
        {
            return new ParameterData(parameterInfo.Name)
            {
                DataKind = parameterInfo.DataKind,
                ReadOnly = parameterInfo.ReadOnly,
                ReadOnlySpecified = parameterInfo.ReadOnly,
                DefaultValue = NullIfEmpty(parameterInfo.DefaultValue),
                Min = NullIfEmpty(parameterInfo.Min),
                Max = NullIfEmpty(parameterInfo.Max),
                UoMId = parameterInfo.UoM,
                ISAI_UoM = parameterInfo.ISAI_UoM,
                UomSymbol = parameterInfo.UomSymbol,
                Attributes = ToArray<ParameterAttributes>(parameterInfo.Attributes),
                LegacyAttributes = ToArray<LegacyParameterAttributes>(parameterInfo.LegacyAttributes),
                TagsString = parameterInfo.TagsString
            };
        }

        /// <summary>
        /// Converts parameter data to a parameter of the commissioning info. The attributes that are not system
        /// attributes are left out.
        /// </summary>
        /// <param name="parameterData">The parameter data.</param>
        public static ParameterInfo ConvertParameter(ParameterData parameterData)
        {
            return new ParameterInfo()
            {
                Name = parameterData.Name,
                DataKind = parameterData.DataKind,
                ReadOnly = parameterData.ReadOnly,
                DefaultValue = parameterData.DefaultValue ?? string.Empty,
                Min = parameterData.Min ?? string.Empty,
                Max = parameterData.Max ?? string.Empty,
                UoM = parameterData.UoMId,
                ISAI_UoM = parameterData.ISAI_UoM,
                UomSymbol = parameterData.UomSymbol,
                Attributes = (uint)ToFlags(parameterData.Attributes),
                LegacyAttributes = (uint)ToFlags(parameterData.LegacyAttributes),
                TagsString = parameterData.TagsString
            };
        }

        /// <summary>
        /// Leaves out the system attributes, the ones the commissioning info of the application gives.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns>The attributes that are not system attributes.</returns>
        public static ParameterAttributes[] FilterSystemAttributes(ParameterAttributes[] attributes)
        {
            return attributes?.Where(item => !IsSystemAttribute(item)).ToArray() ?? new ParameterAttributes[0];
        }

        /// <summary>
        /// Determines whether the attributes an application gives to a parameter, but those the workspace author
        /// assigns, are the same after an update of the application.
        /// </summary>
        /// <param name="newAttributes">The attributes given by the new application.</param>
        /// <param name="oldAttributes">The attributes of the workspace parameter.</param>
        /// <returns><see langword="true"/> if the attributes are the same.</returns>
        public static bool HoldStoneAttributesAfterChanges(ParameterAttributes[] newAttributes, ParameterAttributes[] oldAttributes)
        {
            return GetStoneFlags(newAttributes) == GetStoneFlags(oldAttributes);
        }

        private static ulong GetStoneFlags(ParameterAttributes[] attributes)
        {
            return ToFlags(attributes?.Where(item => IsSystemAttribute(item) && !WorkspaceAttributes.Contains(item)).ToArray());
        }

        private static bool IsSystemAttribute(ParameterAttributes attribute)
        {
            return (ulong)attribute <= uint.MaxValue;
        }

        private static TEnum[] ToArray<TEnum>(uint flags) where TEnum : struct, Enum
        {
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>()
                .Select(item => Convert.ToUInt64(item))
                .Where(item => item != 0 && (item & (item - 1)) == 0 && (flags & item) == item)
                .Distinct()
                .Select(item => (TEnum)Enum.ToObject(typeof(TEnum), item))
                .ToArray();
        }

        private static ulong ToFlags<TEnum>(TEnum[] values) where TEnum : struct, Enum
        {
            return values?.Aggregate(0UL, (flags, item) => flags | Convert.ToUInt64(item)) ?? 0UL;
        }

        private static string NullIfEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }
        #endregion
    }
}
