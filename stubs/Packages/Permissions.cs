// Stand-in for the Permissions plugin (Plugin.Permissions), which no registry serves here. A plain
// device stand-in: each permission is Unknown until it is requested, and a request grants it, as a
// user tapping Allow would.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location
    }

    public enum PermissionStatus
    {
        Unknown,
        Granted
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        static DevicePermissions current;

        public static DevicePermissions Current => current ??= new DevicePermissions();
    }

    public class DevicePermissions
    {
        readonly ConcurrentDictionary<Permission, PermissionStatus> statuses = new ConcurrentDictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                Console.WriteLine("permission asked: " + permission);
                results[permission] = statuses[permission] = PermissionStatus.Granted;
            }
            return Task.FromResult(results);
        }
    }
}
