// Missing own types: the settings holders; each keeps one stored setting under the key that App.xaml.cs names (App.keyUserId ...).
using System;
using System.Globalization;
using Plugin.Settings;

namespace CustomerApp.PublicClass
{
    static class StoredSetting
    {
        public static string Get(string key) => CrossSettings.Current.GetValueOrDefault(key, string.Empty);
        public static int Int(string key) => int.TryParse(Get(key), out var value) ? value : 0;
        public static bool Bool(string key) => bool.TryParse(Get(key), out var value) && value;
        public static void Set(string key, object value) => CrossSettings.Current.AddOrUpdateValue(key, Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    public static class UserId { public static string MyProperty { get => StoredSetting.Get("keyUserId"); set => StoredSetting.Set("keyUserId", value); } }
    public static class UserPin { public static string MyProperty { get => StoredSetting.Get("keyUserPin"); set => StoredSetting.Set("keyUserPin", value); } }
    public static class UserType { public static string MyProperty { get => StoredSetting.Get("keyUserType"); set => StoredSetting.Set("keyUserType", value); } }
    public static class UserLoginTime { public static string MyProperty { get => StoredSetting.Get("keyUserLoginTime"); set => StoredSetting.Set("keyUserLoginTime", value); } public static void Delete() => CrossSettings.Current.Remove("keyUserLoginTime"); }
    public static class ExFlag { public static string MyProperty { get => StoredSetting.Get("keyExFlag"); set => StoredSetting.Set("keyExFlag", value); } }
    public static class WidthDevice { public static string MyProperty { get => CrossSettings.Current.GetValueOrDefault("WidthDeviceId", "0"); set => StoredSetting.Set("WidthDeviceId", value); } }
    public static class PrivilegeID { public static int MyProperty { get => StoredSetting.Int("keyPrivilegeID"); set => StoredSetting.Set("keyPrivilegeID", value); } }
    public static class CheckNotiSwitch { public static bool MyProperty { get => StoredSetting.Bool("checkNotiSwitch"); set => StoredSetting.Set("checkNotiSwitch", value); } }
    public static class BadgeNumber { public static int MyProperty { get => StoredSetting.Int("badgeNumber"); set => StoredSetting.Set("badgeNumber", value); } }
    public static class DeviceId { public static string MyProperty { get => StoredSetting.Get("deviceId"); set => StoredSetting.Set("deviceId", value); } }
    public static class BiometricAuth { public static bool MyProperty { get => StoredSetting.Bool("biometricAuth"); set => StoredSetting.Set("biometricAuth", value); } }
    public static class TutorialVersion { public static int MyProperty { get => StoredSetting.Int("tutorialVersion"); set => StoredSetting.Set("tutorialVersion", value); } }
    public static class PrivacyId { public static string MyProperty { get => StoredSetting.Get("privacyId"); set => StoredSetting.Set("privacyId", value); } }
    public static class FullName { public static string MyProperty { get => StoredSetting.Get("keyFullName"); set => StoredSetting.Set("keyFullName", value); } }
    public static class TierLevel { public static int MyProperty { get => StoredSetting.Int("keyTierLevel"); set => StoredSetting.Set("keyTierLevel", value); } }
    public static class TierName { public static string MyProperty { get => StoredSetting.Get("keyTierName"); set => StoredSetting.Set("keyTierName", value); } }
    public static class PrivilegeIdDetail { public static string MyProperty { get => StoredSetting.Get("keyPrivilegeIdDetail"); set => StoredSetting.Set("keyPrivilegeIdDetail", value); } }
    public static class UserPhone { public static string MyProperty { get => StoredSetting.Get("keyUserPhone"); set => StoredSetting.Set("keyUserPhone", value); } }
}
