// Missing own extension: IsNull on any object (InsurancePayment asks it of the chosen pay option).
namespace CustomerApp.Utilitys.Extensions
{
    public static class ObjectExtension
    {
        public static bool IsNull(this object value) => value == null;
    }
}
