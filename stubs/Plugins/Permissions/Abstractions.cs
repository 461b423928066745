// Stand-in for Plugin.Permissions.Abstractions (Plugin.Permissions is not served): the permissions
// the app asks for and the status a request gives.
namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}
