// Missing own helper: signs the customer out of the app by clearing the stored session settings.
namespace CustomerApp.PublicClass
{
    public static class ForceLogOut
    {
        public static void ForceLogOutFunc()
        {
            UserId.MyProperty = "";
            UserType.MyProperty = "";
            UserLoginTime.MyProperty = "";
            UserPin.MyProperty = "";
            FullName.MyProperty = "";
            TierName.MyProperty = "";
            TierLevel.MyProperty = 0;
            BadgeNumber.MyProperty = 0;
            BiometricAuth.MyProperty = false;
        }
    }
}
