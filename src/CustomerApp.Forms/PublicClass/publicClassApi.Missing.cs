// Missing own members of publicClassApi that the screens call: Drarelia is the Eddy host under another name, NoAuth the plain HS post.
using System;
using System.Collections.Generic;
using System.Json;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using CustomerApp.Model;
using Newtonsoft.Json;

namespace CustomerApp.PublicClass
{
    partial class publicClassApi
    {
        // The setting CUSTOMERAPP_SERVER points every address of this class but the security video (an outside site) at that server, the host as the first path segment,
        // and the values the app encrypts go to it under its own public key.
        static readonly string Server = Environment.GetEnvironmentVariable("CUSTOMERAPP_SERVER")?.TrimEnd('/');
        static readonly Lazy<string> serverPublicKey = new Lazy<string>(() => new HttpClient().GetStringAsync(Server + "/_stub/publickey").Result);
        public static string ServerPublicKey => string.IsNullOrEmpty(Server) ? null : serverPublicKey.Value;

        static publicClassApi()
        {
            if (string.IsNullOrEmpty(Server)) return;
            foreach (FieldInfo field in typeof(publicClassApi).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly && field.Name != nameof(UrlSecurityVideo) && field.GetValue(null) is string url && url.StartsWith("http"))
                    field.SetValue(null, Server + "/" + url.Substring(url.IndexOf("//") + 2));
        }

        public const string TITLE_TXT = "แจ้งเตือน";

        public static string UrlApiDrarelia => UrlApiEddy;

        public static string UrlApiDrarelia_Privilege => UrlApiEddy_Privilege;

        public static string UrlApiHappyServiceNoauth => UrlApiHappyService;

        public static string UrlApiJava = "https://mba.example/JavaAPI/";

        public static Task<JsonValue> GetDataApiAsyncDrarelia(string url) => GetDataApiAsyncEddy(url);

        public static Task<string> PostDataApiAsyncDrarelia(string url, string requesttext, object Data) => PostDataApiAsyncEddy(url, requesttext, Data);

        public static Task<string> PostDataApiAsyncNoAuth2(string url, string requesttext, object Data) => PostDataApiAsync2(url, requesttext, Data);

        public static Task<List<UL_Fund_Change>> UL_GetFund_API() => UL_GetFundList("lornevia/UL_GetFund", new { });

        public static Task<List<UL_Fund_Change>> UL_GetFundATU(UL_ReqATUFund request) => UL_GetFundList("lornevia/UL_GetFundATU", request);

        static async Task<List<UL_Fund_Change>> UL_GetFundList(string requesttext, object Data)
        {
            WebApiResult result = JsonConvert.DeserializeObject<WebApiResult>(await PostDataApiAsync2(UrlApiHappyService, requesttext, Data) ?? "");
            if (result == null || !result.status)
                throw new Exception(result?.textError ?? "ไม่สามารถเชื่อมต่อ WebApi ได้กรุณาลองใหม่อีกครั้ง");
            return JsonConvert.DeserializeObject<List<UL_Fund_Change>>(result.output);
        }
    }
}
