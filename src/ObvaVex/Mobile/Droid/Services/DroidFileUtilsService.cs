/*
 * Asks Android's media scanner to scan the given paths, with no completion callback, by way of
 * TaskUtils.DoAction labeled NotifyOS.
 */
using ObvaVex.Services;
using ObvaVex.Utils;

namespace ObvaVex.Mobile.Services
{
    public class DroidFileUtilsService : DefaultFileUtilsService
	{
		public override void NotifyOS(params string[] paths) =>
			TaskUtils.DoAction(() => Android.Media.MediaScannerConnection.ScanFile(Android.App.Application.Context, paths, null, null), "NotifyOS");
	}
}
