// Stand-in for Plugin.Permissions.Abstractions.PermissionStatus: whether the phone granted a permission.
namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Granted,
        Unknown
    }
}
