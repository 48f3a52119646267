/*
 * Shows device details for one runtime target. Identifiers, firmware and boot versions, checksums
 * and signature are read straight from the target on each access. The application name and version
 * come from a commissioning file fetched from the device while the constructor runs under the
 * loading service.
 */
using System;
using System.Linq;
using ObvaVex.Components.Services;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Components.ViewModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Utils;

namespace ObvaVex.Commissioning.ViewModels
{
	public class TargetInfoViewModel : BaseDialogViewModel
	{
		#region fields

        CommissioningInfo commissioningInfo;

		RuntimeTarget runtimeTarget;

		#endregion

		/// <summary>
		/// Null when no file could be loaded, since commissioningInfo stays unset.
		/// </summary>
		public string TargetAppName => commissioningInfo?.Info.Name;
		public string TargetAppVer => commissioningInfo?.Info.Version;
		public string TargetUniqueID => runtimeTarget.DevUniqueID;
		public string TargetFwVer => runtimeTarget.DevFormattedFwVer;
		public string TargetBootVer => runtimeTarget.DevFormattedBootVer;
		public string CrcStc => runtimeTarget.StcGeometry;
		public string CrcProfiles => runtimeTarget.ProfilesCrc;
		public string CrcBinConfigs => runtimeTarget.BinConfigsCrc;
        public string SignInfo => runtimeTarget.ContainerSignature;

		#region ctor

		public TargetInfoViewModel(RuntimeTarget runtimeTarget)
		{
			this.runtimeTarget = runtimeTarget;

			LoadingOperation operation = new LoadingOperation(CommissioningStrings.RetrieveDevInfo,
				CommissioningStrings.PleaseWait, 1000);

			// The same operation shown by the loading service is handed to GetOrUploadBlock; a
			// null or empty path leaves commissioningInfo null.
			LoadingService.ExecuteOperation(operation,
				() =>
				{
					//get the file from the target
					string path = runtimeTarget.GetOrUploadBlock(955,
						1, ".stc", operation);

					if (!string.IsNullOrEmpty(path))
					{
						//load the file
						commissioningInfo = CommissioningInfo.Load(path);
					}
				});
		}
		#endregion

	}
}
