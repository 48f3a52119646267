// Stand-in for Plugin.Permissions.PermissionsImplementation: the Android activity hands it the answers to its
// permission prompts; the stand-in prompt answers at once, so there is nothing to complete.
namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>
        /// Called by the activity with the request code, the permissions and their results (Android's Permission[])
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, System.Array grantResults)
        {
        }
    }
}
