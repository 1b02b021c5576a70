// Missing own extension: FundAllocationRP calls EncryptQueryString on a string, as publicClassApi.EncryptQueryString does.
namespace CustomerApp.Utilitys.Extensions
{
    public static class StringEncryptExtension
    {
        public static string EncryptQueryString(this string text) => CustomerApp.PublicClass.publicClassApi.EncryptQueryString(text);
    }
}
