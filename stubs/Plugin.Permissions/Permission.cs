// Stand-in for Plugin.Permissions.Abstractions.Permission: the permissions the app asks for.
namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        LocationWhenInUse
    }
}
