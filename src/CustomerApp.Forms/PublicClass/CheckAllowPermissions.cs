/*
 * Wraps Plugin.Permissions runtime permission handling for a Xamarin.Forms app. CheckPermissions
 * is the core: it reads the current status, requests the permission when it is not granted, and
 * when access stays refused shows an alert on the main page whose positive button opens the app's
 * settings. CheckStatus and AllowOnSetting build on it, while CheckStatusFirstRun only requests
 * each permission in turn.
 */
using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace CustomerApp.PublicClass
{
    public static class CheckAllowPermissions
    {
        /// <summary>
        /// Opening settings does not wait for the user, so a grant made there is not reflected in
        /// the status returned here.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            bool request = false;
            if (permissionStatus == PermissionStatus.Denied)
            {
                // On iOS a denied permission is never requested again; the user is only offered
                // the settings shortcut and the denied status is returned unchanged.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var title = string.Format("แจ้งเตือนการขออนุญาตใช้ {0}", permission);
                    var question = string.Format("แอปพลิเคชั่นจำเป็นต้องได้รับอนุญาตให้เข้าถึง {0}", permission);
                    var positive = "ไปที่ตั้งค่า";
                    var negative = "ไว้ก่อน";
                    // With no current application or main page there is nowhere to show the alert,
                    // so the null task returns the status as it is.
                    var task = Application.Current?.MainPage?.DisplayAlert(title,question,positive,negative);
                    if (task == null)
                        return permissionStatus;

                    var result = await task;
                    if (result)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }

                    return permissionStatus;
                }
                request = true;
            }
            // Every non-granted status gets a request here, including Unknown and, on Android,
            // Denied.
            if (request || permissionStatus != PermissionStatus.Granted)
            {
                //note: when requesting a permission that has been denied (either by user or policy on iOS) nothing is shown to the user and 
                //PermissionStatus.Denied is returned immediately
                var newStatus = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                // The request result is keyed by permission; if the key is absent, the status read
                // before the request is returned.
                if (!newStatus.ContainsKey(permission))
                {
                    return permissionStatus;
                }
                permissionStatus = newStatus[permission];
                if (newStatus[permission] != PermissionStatus.Granted)
                {
                    permissionStatus = newStatus[permission];
                    var title = string.Format("แจ้งเตือนการขออนุญาตใช้ {0} ", permission);
                    var question = string.Format("แอปพลิเคชั่นจำเป็นต้องได้รับอนุญาตให้เข้าถึง {0}", permission);
                    var positive = "ไปที่ตั้งค่า";
                    var negative = "ไว้ก่อน";
                    var task = Application.Current?.MainPage?.DisplayAlert(title, question, positive, negative);

                    if (task == null)
                        return permissionStatus;

                    var result = await task;
                    if (result)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return permissionStatus;
                }
            }

            return permissionStatus;
        }

        /// <summary>
        /// Returns true straight away when already granted, so no prompt appears; otherwise it
        /// falls back to the full request-and-alert flow.
        /// </summary>
        public static async Task<bool> CheckStatus(Permission permission)
        {
            
            PermissionStatus status = PermissionStatus.Unknown;
            status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            status = await CheckPermissions(permission);
            if(status == PermissionStatus.Granted)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Each request is awaited before the next, so system prompts appear one after another;
        /// their results are not inspected.
        /// </summary>
        public static async Task CheckStatusFirstRun(Permission[] permission)
        {

            PermissionStatus status = PermissionStatus.Unknown;
            foreach (var items in permission)
            {
                var statuss = await CrossPermissions.Current.RequestPermissionsAsync(items);
            }
        }


        /// <summary>
        /// Both branches return the status CheckPermissions produced.
        /// </summary>
        public static async Task<PermissionStatus> AllowOnSetting(Permission permission)
        {
            var newStatus = await CheckPermissions(permission);
            if (newStatus == PermissionStatus.Granted)
            {
                // All good no alert wanted
                return newStatus;
            }

            return newStatus;
        }
    }
}
