// Stand-in for Plugin.Permissions: each permission's status is the phone's answer "permission.NAME" (Granted by default).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Stubs;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location, Phone, Storage }

    public enum PermissionStatus { Denied, Granted, Unknown }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(Enum.Parse<PermissionStatus>(Phone.Answer("permission." + permission, "Granted")));

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            Phone.Do("permission request: " + string.Join(", ", permissions));
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions) result[permission] = await CheckPermissionStatusAsync(permission);
            return result;
        }

        public bool OpenAppSettings()
        {
            Phone.Do("app settings");
            return true;
        }
    }
}
