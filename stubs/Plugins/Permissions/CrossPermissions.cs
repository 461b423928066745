// Stand-in for Plugin.Permissions' CrossPermissions: the entry point the shared code calls.
namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current => PermissionsImplementation.Current;
    }
}
