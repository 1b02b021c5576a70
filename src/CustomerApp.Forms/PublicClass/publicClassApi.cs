using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using CustomerApp.Views;
using Acr.UserDialogs;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Json;
using Newtonsoft.Json;
using CustomerApp.Model;
using CustomerApp.Utilitys;
using CustomerApp.Utilitys.Extensions;


namespace CustomerApp.PublicClass
{
    partial class publicClassApi
    {
        public static string UrlApiEddy = "https://hpl.example/lornevia_SmcMobile/";

        public static string UrlApiEddy_Privilege = "https://hpl.example/HappyLifeClub/";

        public static string UrlApiHappyService = "https://mba.example/HappylifeFSAPI/"; 

        public static string UrlApiJalvoTor = "https://mba.example/JalvoTorAPIGateway/";

        public static string UrlApiLORNEVIAActivity = "https://mba.example/LORNEVIAActivity/View/SendUsession?";

        public static string UrleService = "https://mba.example/eServices/Redirect/";

        public static string UrleService_Covid19 = "https://mba.example/eServices/RedirectCovid19/";

        public static string UrlEventTracking = "https://tracking.example/trackers/events";

        public static string UrlEloanEWithdraw = "https://mba.example/EloanEwithdraw-v2";
        public static string UrlEreceipt = "https://smartpro.example/SmartRequestOnline/JalvoTor/Ereceipt/weblanding";

        public static string UrlCashlessPaperless = "https://smartpro.example/CashlessPaperless/home/token/";
        public static string UrlRecurring = "https://smartpro.example/SmartRequestOnline/Recurring/JalvoTor";
        public static string UrlSecurityVideo = "https://www.youtube.com/watch?v=kGAYoTkUuUM";

        public static string UrlApiEloan = UrlApiHappyService + "LORNEVIA/ApiELoan";

        public static string UrlApiEWithdraw = UrlApiHappyService + "LORNEVIA/ApiEWithdraw";

        public static string UrlTouchpoint = UrlApiHappyService + "LORNEVIA/Touchpoint";

        public static string UrlUnitLinkedFundinfo = "https://smartpro.example/UnitLinkedFundinfo/RedirectJalvoTor/";

        public static string UrlUnitLinkedFundinfoOther = "https://smartpro.example/UnitLinkedFundinfo/OtherFund/RedirectJalvoTor/";

        public static string UrlPaymentGatewayOnline = "https://svc.example/PaymentGatewayOnline/PaymentCenterOnline/index";

        public static string URLPay = "https://mba.example/HappyLifeSCB/Home/Index?PolicyId=";

        public static string URLFundFactSheet = "https://svc.example/HappyLifeBBL/RedirectJalvoTor";

        // TimeOut 10 valinat
        private const int ApiTimeOut = 10000;
        private const int ApiTimeOutMax = 60000;
        private const string ApplicationCode = "JalvoTor";
        public const string UrlSmartInsure = "https://online.example/onlineAppHL";
        private static string Url_MobileMaintenanceAPI = "https://maintenance.example";

        public static async Task<JsonValue> GetDataApiAsync(string url)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                HttpWebRequest request = WebRequest.Create(new Uri(url)) as HttpWebRequest;
                request.Timeout = ApiTimeOut; //ตั้ง Time out 10 valinat
                request.ContentType = "application/json";
                request.Method = "GET";
                request.UserAgent = $"JalvoTor-MobileApplication/" + Xamarin.Essentials.AppInfo.VersionString + "(" + Xamarin.Essentials.AppInfo.BuildString + ")";

                using (WebResponse response = await request.GetResponseAsync())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        JsonValue jsonDoc = await Task.Run(() => JsonObject.Load(stream));
                        return jsonDoc;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        public static async Task<JsonValue> GetDataApiAsyncEddy(string url)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                HttpWebRequest request = WebRequest.Create(new Uri(url)) as HttpWebRequest;
                request.Timeout = ApiTimeOut; //ตั้ง Time out 10 valinat
                request.ContentType = "application/json";
                request.Method = "GET";
                request.UserAgent = $"JalvoTor-MobileApplication/" + Xamarin.Essentials.AppInfo.VersionString + "(" + Xamarin.Essentials.AppInfo.BuildString + ")";

                using (WebResponse response = await request.GetResponseAsync())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        JsonValue jsonDoc = await Task.Run(() => JsonObject.Load(stream));
                        if (url.Contains("https://hpl-uat.example:8888"))
                        {
                            String RealString = jsonDoc.ToString();
                            RealString = RealString.Replace("https://203.0.113.7:8888", "https://hpl-uat.example:8888");
                            RealString = RealString.Replace("https://203.0.113.40:8888", "https://hpl-uat.example:8888");
                            jsonDoc = JsonValue.Parse(RealString);
                        }
                        return jsonDoc;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<JsonValue> GetDataApiAsyncEddy2(string url)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                
                var client = new RestSharp.RestClient(url);
                client.Timeout = 30000;
                var request = new RestSharp.RestRequest("", RestSharp.Method.GET);
                request.RequestFormat = RestSharp.DataFormat.Json;
                var response = await client.ExecuteTaskAsync(request);
                if (url.Contains("https://hpl-uat.example:8888"))
                {
                    String RealString = response.Content;
                    RealString = RealString.Replace("https://203.0.113.7:8888", "https://hpl-uat.example:8888");
                    RealString = RealString.Replace("https://203.0.113.40:8888", "https://hpl-uat.example:8888");
                    response.Content = RealString;
                }

                return JsonValue.Parse(response.Content);
            }
            catch (Exception)
            {
                
                return null;
            }
        }


        public static async Task<string> PostDataApiAsyncEddy(string url, string requesttext, object Data)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                var client = new RestSharp.RestClient(url);
                client.Timeout = 30000;
                var request = new RestSharp.RestRequest(requesttext, RestSharp.Method.POST);
                request.RequestFormat = RestSharp.DataFormat.Json;
                request.AddJsonBody(Data);
                var response = await client.ExecuteTaskAsync(request);
                if (url.Contains("https://hpl-uat.example:8888"))
                {
                    String RealString = response.Content;
                    RealString = RealString.Replace("https://203.0.113.7:8888", "https://hpl-uat.example:8888");
                    RealString = RealString.Replace("https://203.0.113.40:8888", "https://hpl-uat.example:8888");
                    response.Content = RealString;
                }
                return response.Content;
            }
            catch
            {
                return null;
            }
        }

        public static async Task<string> GetDataApiAsyncDateTimeNow()
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                HttpWebRequest request = WebRequest.Create(new Uri(UrlApiHappyService + "lornevia/GetDateTimeNow")) as HttpWebRequest;
                request.Timeout = ApiTimeOut; //ตั้ง Time out 10 valinat
                request.ContentType = "application/json";
                request.Method = "GET";
                request.UserAgent = $"JalvoTor-MobileApplication/" + Xamarin.Essentials.AppInfo.VersionString + "(" + Xamarin.Essentials.AppInfo.BuildString + ")";

                using (WebResponse response = await request.GetResponseAsync())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            String responseFromServer = reader.ReadToEnd();
                            JsonTextReader readers = new JsonTextReader(new StringReader(responseFromServer));
                            string aa = await Task.FromResult(responseFromServer.Replace('"', '\''));
                            return aa;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<string> GetDataApiAsync2(string url)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                HttpWebRequest request = WebRequest.Create(new Uri(url)) as HttpWebRequest;
                request.Timeout = ApiTimeOut; //ตั้ง Time out 10 valinat
                request.ContentType = "application/json";
                request.Method = "GET";
                request.UserAgent = $"JalvoTor-MobileApplication/" + Xamarin.Essentials.AppInfo.VersionString + "(" + Xamarin.Essentials.AppInfo.BuildString + ")";

                using (WebResponse response = await request.GetResponseAsync())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            String responseFromServer = reader.ReadToEnd();
                            JsonTextReader readers = new JsonTextReader(new StringReader(responseFromServer));
                            string aa = await Task.FromResult(responseFromServer.Replace('"', '\''));
                            return aa;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<string> PostDataApiAsync2(string url, string requesttext, object Data)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                var client = new RestSharp.RestClient(url);
                client.RemoteCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(SSLPinningValidator.SSLCertificateValidation);
                client.Timeout = ApiTimeOutMax;
                var request = new RestSharp.RestRequest(requesttext, RestSharp.Method.POST);
                request.RequestFormat = RestSharp.DataFormat.Json;
                request.AddJsonBody(Data);
                var response = await client.ExecuteTaskAsync(request);
                return response.Content;
            }
            catch
            {
                return null;
            }
        }

        public static async Task<string> PostDataApiAsync3(string url, string requesttext, string Data)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                var client = new RestSharp.RestClient(url);
                client.RemoteCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(SSLPinningValidator.SSLCertificateValidation);
                client.Timeout = ApiTimeOut;
                var request = new RestSharp.RestRequest(requesttext, RestSharp.Method.POST);
                request.RequestFormat = RestSharp.DataFormat.Json;
                request.AddParameter("application/json; charset=utf-8",
                      Data, RestSharp.ParameterType.RequestBody);
                var response = await client.ExecuteTaskAsync(request);
                return response.Content;
            }
            catch
            {
                return null;
            }
        }

        public static async Task<string> PostDataConsentApiAsync(string url, string requesttext, object Data)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                var client = new RestSharp.RestClient(url);
                client.RemoteCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(SSLPinningValidator.SSLCertificateValidation);
                client.Timeout = ApiTimeOut;
                var request = new RestSharp.RestRequest(requesttext, RestSharp.Method.POST);
                request.RequestFormat = RestSharp.DataFormat.Json;
                request.AddJsonBody(Data);
                var response = await client.ExecuteTaskAsync(request);
                return response.Content;
            }
            catch
            {
                return null;
            }
        }

        public static async Task<JsonValue> GetDataApiByServiceAsync(string url)
        {
            string outputError = "{\"status\":false,\"output\":null,\"textError\":\" Call API Error\"}";
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromMilliseconds(ApiTimeOut); //ตั้ง Time out 10 วินาที

                    string response = httpClient.GetStringAsync("http://localhost:51624/LORNEVIA/login/Test,Test").Result;
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + response);

                    Task<String> response1 =httpClient.GetStringAsync(url);

                    if (response1.Result != null)
                    {
                        JsonValue jsonDoc = JsonObject.Parse(response1.Result);
                        return jsonDoc;
                    }
                    else
                    {
                        JsonValue jsonDoc = JsonObject.Parse(outputError);
                        return jsonDoc;
                    }
                }


            }
            catch (Exception)
            {
                var jsonDoc = JsonValue.Parse(outputError);
                return jsonDoc;
            }
        }

        public static async Task EventTrackingApiAsync(object Data)
        {
            // result return empty
            try
            {
                if (CheckConnect())
                {
                    ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                    var client = new RestSharp.RestClient(UrlEventTracking);
                    client.RemoteCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(SSLPinningValidator.SSLCertificateValidation);
                    client.Timeout = ApiTimeOut;
                    var request = new RestSharp.RestRequest(RestSharp.Method.POST);
                    request.RequestFormat = RestSharp.DataFormat.Json;
                    request.AddParameter("application/json; charset=utf-8",
                        JsonConvert.SerializeObject(Data), RestSharp.ParameterType.RequestBody);
                    RestSharp.IRestResponse response = await client.ExecuteTaskAsync(request);
                    if (response.IsSuccessful)
                    {
                    }
                    else
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static string JsonValueToString(string value)
        {
            return value.Substring(1, value.Length - 2).Replace('"', '"');

        }

        public static bool CheckConnect()
        {
            if (CrossConnectivity.Current.IsConnected)
                return true;
            else
                return false;
        }

        public static async void DispalyPopUpInternet(ContentPage page, INavigation Navigation)
        {
            PopUpInternetPage pa = new PopUpInternetPage();
            pa.Disappearing += async (sender, e) =>
            {
            };

            await Navigation.PushPopupAsync(pa);
        }

        public static string EncryptQueryString(string strQueryString)
        {
            return EncryptExtention.Encrypt(strQueryString);
        }

        public static FactorCustomerResult GetCustomerAgeAsync()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(UserId.MyProperty) && !string.IsNullOrEmpty(UserId.MyProperty))
                {
                    string url = UserId.MyProperty;

                    var request = new CustomerIdData<string>(url);

                    ServicePointManager.ServerCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                    var client = new RestSharp.RestClient(UrlApiHappyService);
                    client.RemoteCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(SSLPinningValidator.SSLCertificateValidation);
                    client.Timeout = ApiTimeOut;
                    var restrequest = new RestSharp.RestRequest("lornevia/GetFactorCustomerData", RestSharp.Method.POST);
                    restrequest.RequestFormat = RestSharp.DataFormat.Json;
                    restrequest.AddJsonBody(request);
                    var response = client.Execute(restrequest);
                    if (response.IsSuccessful)
                    {

                        WebApiResult restlt = JsonConvert.DeserializeObject<WebApiResult>(response.Content);
                        if (restlt.status)
                        {
                            FactorCustomerResult result = JsonConvert.DeserializeObject<FactorCustomerResult>(restlt.output);
                            if (result.ProcessResult != null && result.ProcessResult.Successed == true)
                            {
                                return result;
                            }
                            else
                            {
                                throw new Exception("Call WebApi Error : " + (result.ProcessResult != null ? result.ProcessResult.ErrorMessage : "Message Not Found") + "!");
                            }
                        }
                        else
                        {
                            throw new Exception("Call WebApi Error : " + restlt.textError + "!");
                        }
                    }
                    else
                    {
                        throw new Exception("Call WebApi Error : " + response.StatusDescription + "!");
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<List<Model.ElectronicDocument.ElectronicDocument>> WebApiListElectronicDocument()
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    var client = CreateRestClient(UrlApiHappyService, true);
                    var request = new RestSharp.RestRequest("lornevia/ListElectronicDocument", RestSharp.Method.POST);
                    request.AddHeader("Content-Type", "application/json");
                    request.Timeout = ApiTimeOutMax;
                    request.AddJsonBody(new UserIdData<string>(UserId.MyProperty));
                    var restResult = await client.ExecuteAsync(request);
                    if (restResult.IsSuccessful)
                    {
                        var results = ModifyResponseApiSuccess<List<Model.ElectronicDocument.ElectronicDocument>>(restResult);

                        if (results != null && results.Any())
                        {
                            return results;
                        }
                        else
                        {
                            return new List<Model.ElectronicDocument.ElectronicDocument>();
                        }
                    }
                    else
                    {
                        throw ManageWebApiException(restResult);
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception ex)
            {
                throw ManagementException(ex);
            }
        }

        public static async Task<Model.ElectronicDocument.ElectronicDocumentFile> WebApiDownloadElectronicDocument(string fileToken)
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    if (fileToken.IsNotNull())
                    {
                        var client = CreateRestClient(UrlApiHappyService, true);
                        var request = new RestSharp.RestRequest("lornevia/DownloadElectronicDocument", RestSharp.Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.Timeout = ApiTimeOutMax;
                        request.AddJsonBody(new FileTokenData<string>(fileToken));
                        var restResult = await client.ExecuteAsync(request);
                        if (restResult.IsSuccessful)
                        {
                            var results = ModifyResponseApiSuccess<Model.ElectronicDocument.ElectronicDocumentFile>(restResult);

                            if (results != null && results.FileByte != null && results.FileByte.Any() && results.FileName.IsNotNull() && results.ContentType.IsNotNull())
                            {
                                return results;
                            }
                            else
                            {
                                throw new Exception("ไม่พบ File ElectronicDocument");
                            }
                        }
                        else
                        {
                            throw ManageWebApiException(restResult);
                        }
                    }
                    else
                    {
                        throw new Exception("ไม่พบ ElectronicDocument Token");
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception ex)
            {
                throw ManagementException(ex);
            }
        }

        public static async Task<List<Model.PersonalHistoryStatement.PersonalHistoryStatement>> WebApiListPersonalHistoryStatement()
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    var client = CreateRestClient(UrlApiHappyService, true);
                    var request = new RestSharp.RestRequest("lornevia/GetDataPersonalHistoryStatement", RestSharp.Method.POST);
                    request.AddHeader("Content-Type", "application/json");
                    request.Timeout = ApiTimeOutMax;
                    request.AddJsonBody(new UserIdData<string>(UserId.MyProperty));
                    var restResult = await client.ExecuteAsync(request);
                    if (restResult.IsSuccessful)
                    {
                        var results = ModifyResponseApiSuccess<List<Model.PersonalHistoryStatement.PersonalHistoryStatement>>(restResult);

                        if (results != null && results.Any())
                        {
                            return results;
                        }
                        else
                        {
                            return new List<Model.PersonalHistoryStatement.PersonalHistoryStatement>();
                        }
                    }
                    else
                    {
                        throw ManageWebApiException(restResult);
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception ex)
            {
                throw ManagementException(ex);
            }
        }

        public static async Task<Model.PersonalHistoryStatement.PersonalHistoryStatementDetail> WebApiPersonalHistoryStatementDetail(string transactionToken)
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    if (transactionToken.IsNotNull())
                    {
                        var client = CreateRestClient(UrlApiHappyService, true);
                        var request = new RestSharp.RestRequest("lornevia/GetDataPersonalHistoryStatementDetail", RestSharp.Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.Timeout = ApiTimeOutMax;
                        request.AddJsonBody(new TransactionTokenData<string>(transactionToken));
                        var restResult = await client.ExecuteAsync(request);
                        if (restResult.IsSuccessful)
                        {
                            var results = ModifyResponseApiSuccess<Model.PersonalHistoryStatement.PersonalHistoryStatementDetail>(restResult);

                            if (results != null && results.TransactionType != null && results.TransactionDetail != null)
                            {
                                return results;
                            }
                            else
                            {
                                throw new Exception("ไม่พบ Transaction Detail");
                            }
                        }
                        else
                        {
                            throw ManageWebApiException(restResult);
                        }
                    }
                    else
                    {
                        throw new Exception("ไม่พบ Transaction Token");
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception ex)
            {
                throw ManagementException(ex);
            }
        }

        public static async Task<CustomerApp.Model.CustomerRequestCI> WebApiCustomerRequestCI()
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    if (Utility.CheckCustomerLogin())
                    {
                        var client = CreateRestClient(UrlApiHappyService, true);
                        var request = new RestSharp.RestRequest("lornevia/RequestCI", RestSharp.Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.Timeout = ApiTimeOutMax;
                        request.AddJsonBody(new Model.RequestCIModel { nameID = Utility.GetCustomerToken() });
                        var restResult = await client.ExecuteAsync(request);
                        if (restResult.IsSuccessful)
                        {
                            var results = ModifyResponseApiSuccess<CustomerApp.Model.CustomerRequestCI>(restResult);

                            if (results != null)
                            {
                                return results;
                            }
                            else
                            {
                                throw new Exception("ไม่พบข้อมูล Customer CI");
                            }
                        }
                        else
                        {
                            throw ManageWebApiException(restResult);
                        }
                    }
                    else
                    {
                        throw new Exception("คุณยังไม่ได้ Login เข้าสู่ระบบ\nกรุณา Login เข้าสู่ระบบก่อนใช้งาน");
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception ex)
            {
                throw ManagementException(ex);
            }
        }

        public static async Task<ResultLinkSystem> GenerateLinkSystemLeadAndCampaign()
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    var CustomerToken = Utility.GetCustomerToken();
                    var client = CreateRestClient(UrlApiJalvoTor, true);
                    var request = new RestSharp.RestRequest("api/v1/GenerateLinkSystemLeadAndCampaign", RestSharp.Method.POST);
                    request.AddHeader("Content-Type", "application/json");
                    request.Timeout = ApiTimeOutMax;
                    request.AddJsonBody(new CustomerToken { Token = CustomerToken });
                    var restResult = await client.ExecuteAsync<ResultLinkSystem>(request);
                    if (restResult.IsSuccessful)
                    {
                        if (restResult.Data != null)
                        {
                            return restResult.Data;
                        }
                        else
                        {
                            throw new Exception("ไม่พบข้อมูล Result LinkSystem");
                        }
                    }
                    else
                    {
                        throw ManageWebApiException(restResult);
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception ex)
            {
                throw ManagementException(ex);
            }
        }

        public static async Task<ResultLinkSystem> GenerateLinkSystemOutstandingBalance()
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    var CustomerToken = Utility.GetCustomerToken();
                    var client = CreateRestClient(UrlApiJalvoTor, true);
                    var request = new RestSharp.RestRequest("api/v1/GenerateLinkSystemOutstandingBalance", RestSharp.Method.POST);
                    request.AddHeader("Content-Type", "application/json");
                    request.Timeout = ApiTimeOutMax;
                    request.AddJsonBody(new CustomerToken { Token = CustomerToken });
                    var restResult = await client.ExecuteAsync<ResultLinkSystem>(request);
                    if (restResult.IsSuccessful)
                    {
                        if (restResult.Data != null)
                        {
                            return restResult.Data;
                        }
                        else
                        {
                            throw new Exception("ไม่พบข้อมูล Result LinkSystem");
                        }
                    }
                    else
                    {
                        throw ManageWebApiException(restResult);
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception ex)
            {
                throw ManagementException(ex);
            }
        }

        public static async Task<Model.ElteRio.PolicyHealthCoverageGroup> GetDataPolicyBenefitCoverage()
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    var CustomerToken = Utility.GetCustomerToken();
                    var client = CreateRestClient(UrlApiJalvoTor, true);
                    var request = new RestSharp.RestRequest("api/v1/GetDataPolicyBenefitCoverage", RestSharp.Method.POST);
                    request.AddHeader("Content-Type", "application/json");
                    request.Timeout = ApiTimeOutMax;
                    request.AddJsonBody(new CustomerToken { Token = CustomerToken });
                    var restResult = await client.ExecuteAsync(request);
                    if (restResult.IsSuccessful)
                    {
                        var dataResult = JsonDeserializeObject<Model.ElteRio.PolicyHealthCoverageGroup>(restResult.Content);
                        if (dataResult != null)
                        {
                            return dataResult;
                        }
                        else
                        {
                            throw new Exception("ไม่พบข้อมูล Result PolicyHealthCoverageGroup");
                        }
                    }
                    else
                    {
                        throw ManageWebApiException(restResult);
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception ex)
            {
                throw ManagementException(ex);
            }
        }

        public static async Task<Model.ElteRio.PolicyHealthCoverageGroup> GetDataPolicyBenefitCoverageByPolicy(long? PolicyId)
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    if (PolicyId.HasValue)
                    {
                        var CustomerToken = Utility.GetCustomerToken();
                        var PolicyToken = EncryptExtention.EncryptV2(PolicyId.ToString());
                        var client = CreateRestClient(UrlApiJalvoTor, true);
                        var request = new RestSharp.RestRequest("api/v1/GetDataPolicyBenefitCoverageByPolicy", RestSharp.Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.Timeout = ApiTimeOutMax;
                        request.AddJsonBody(new PolicyToken { Token = PolicyToken, CustomerToken = CustomerToken });
                        var restResult = await client.ExecuteAsync(request);
                        if (restResult.IsSuccessful)
                        {
                            var dataResult = JsonDeserializeObject<Model.ElteRio.PolicyHealthCoverageGroup>(restResult.Content);
                            if (dataResult != null)
                            {
                                return dataResult;
                            }
                            else
                            {
                                throw new Exception("ไม่พบข้อมูล Result PolicyHealthCoverageGroup");
                            }
                        }
                        else
                        {
                            throw ManageWebApiException(restResult);
                        }
                    }
                    else
                    {
                        throw new Exception("PolicyToken NotFound");
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception ex)
            {
                throw ManagementException(ex);
            }
        }

        public static async Task<Model.TouchPointSurvey.TouchPointResponse> GetDataTouchPointSurvey(string TouchPointKey)
        {
            try
            {
                if (Utility.CheckInternetConnection())
                {
                    if (TouchPointKey.IsNotNull())
                    {
                        var CustomerToken = Utility.GetCustomerToken();
                        var client = CreateRestClient(UrlApiJalvoTor, true);
                        var request = new RestSharp.RestRequest("api/v1/GetDataTouchPointSurvey", RestSharp.Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.Timeout = ApiTimeOutMax;
                        request.AddJsonBody(new TouchPointToken { TouchPointKey = TouchPointKey, CustomerToken = CustomerToken });
                        var restResult = await client.ExecuteAsync<Model.TouchPointSurvey.TouchPointResponse>(request);
                        if (restResult.IsSuccessful)
                        {
                            if (restResult.Data != null)
                            {
                                return restResult.Data;
                            }
                            else
                            {
                                throw new Exception("ไม่พบข้อมูล Result TouchPointSurvey");
                            }
                        }
                        else
                        {
                            throw ManageWebApiException(restResult);
                        }
                    }
                    else
                    {
                        throw new Exception("TouchPointKey NotFound");
                    }
                }
                else
                {
                    throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
				public static async Task<Model.ResultCoverageDocument[]> GetDataLifeDocument(long? PolicyId)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							if (PolicyId.HasValue)
							{
								var CustomerToken = Utility.GetCustomerToken();
								var PolicyToken = EncryptExtention.EncryptV2(PolicyId.ToString());
								var client = CreateRestClient(UrlApiJalvoTor, true);
								var request = new RestSharp.RestRequest("api/v1/GetDataLifeDocument", RestSharp.Method.POST);
								request.AddHeader("Content-Type", "application/json");
								request.Timeout = ApiTimeOutMax;
								request.AddJsonBody(new PolicyToken { Token = PolicyToken, CustomerToken = CustomerToken });
								var restResult = await client.ExecuteAsync(request);
								if (restResult.IsSuccessful)
								{
									var dataResult = JsonDeserializeObject<Model.ResultCoverageDocument[]>(restResult.Content);
									if (dataResult != null)
									{
										return dataResult;
									}
									else
									{
										return null;
									}
								}
								else
								{
									throw ManageWebApiException(restResult);
								}
							}
							else
							{
								throw new Exception("PolicyToken NotFound");
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.ResultCoverageDocument[]> GetDataRiderDocument(long? PolicyId, string CoverageGroup)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							if (PolicyId.HasValue)
							{
								var CustomerToken = Utility.GetCustomerToken();
								var PolicyToken = EncryptExtention.EncryptV2(PolicyId.ToString());
								CoverageGroup = EncryptExtention.EncryptV2(CoverageGroup);
								var client = CreateRestClient(UrlApiJalvoTor, true);
								var request = new RestSharp.RestRequest("api/v1/GetDataRiderDocument", RestSharp.Method.POST);
								request.AddHeader("Content-Type", "application/json");
								request.Timeout = ApiTimeOutMax;
								request.AddJsonBody(new RiderDocumentRequest { PolicyToken = PolicyToken, CustomerToken = CustomerToken, CoverageGroup = CoverageGroup });
								var restResult = await client.ExecuteAsync(request);
								if (restResult.IsSuccessful)
								{
									var dataResult = JsonDeserializeObject<Model.ResultCoverageDocument[]>(restResult.Content);
									if (dataResult != null && dataResult.Any())
									{
										return dataResult;
									}
									else
									{
                                        return null;
                                    }
                                }
								else
								{
									throw ManageWebApiException(restResult);
								}
							}
							else
							{
								throw new Exception("PolicyToken NotFound");
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.DataFile> DownloadLifeDocument(string DocumentToken)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							if (DocumentToken.IsNotNull())
							{
								var CustomerToken = Utility.GetCustomerToken();
								var client = CreateRestClient(UrlApiJalvoTor, true);
								var request = new RestSharp.RestRequest("api/v1/DownloadLifeDocument", RestSharp.Method.POST);
								request.AddHeader("Content-Type", "application/json");
								request.Timeout = ApiTimeOutMax;
								request.AddJsonBody(new DocumentToken { Token = DocumentToken });
								var restResult = await client.ExecuteAsync(request);
								if (restResult.IsSuccessful)
								{
									var dataFile = JsonDeserializeObject<Model.DataFile>(restResult.Content);
									if (dataFile != null && dataFile.FileData != null && dataFile.FileData.Any() && dataFile.ContentType.IsNotNull() && dataFile.FileName.IsNotNull())
									{
										return dataFile;
									}
									else
									{
										throw new Exception("ไม่พบ File LifeDocument");
									}
								}
								else
								{
									throw ManageWebApiException(restResult);
								}
							}
							else
							{
								throw new Exception("DocumentToken NotFound");
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.PaymentResponse> GetDataPayment(long? PolicyId, string PaymentType, string PayOption)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							if (PolicyId.HasValue)
							{
								if (PaymentType.IsNotNull())
								{
									var CustomerToken = Utility.GetCustomerToken();
									var PolicyToken = EncryptExtention.EncryptV2(PolicyId.ToString());
									PaymentType = EncryptExtention.EncryptV2(PaymentType);
									var client = CreateRestClient(UrlApiJalvoTor, true);
									var request = new RestSharp.RestRequest("api/v1/GetDataPayment", RestSharp.Method.POST);
									request.AddHeader("Content-Type", "application/json");
									request.Timeout = ApiTimeOutMax;
									request.AddJsonBody(new Model.PaymentRequest { CustomerToken = CustomerToken, PolicyToken = PolicyToken, PaymentType = PaymentType, PayOption = PayOption });
									var restResult = await client.ExecuteAsync(request);
									if (restResult.IsSuccessful)
									{
										var dataResponse = JsonDeserializeObject<Model.PaymentResponse>(restResult.Content);
										if (dataResponse != null)
										{
											return dataResponse;
										}
										else
										{
											throw new Exception("ไม่พบ Payment Response");
										}
									}
									else
									{
										throw ManageWebApiException(restResult);
									}
								}
								else
								{
									throw new Exception("PaymentType NotFound");
								}
							}
							else
							{
								throw new Exception("PolicyToken or PaymentType NotFound");
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.CustomerPolicyModel[]> GetDataPolicy()
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							var CustomerToken = Utility.GetCustomerToken();
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/GetDataPolicy", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(new CustomerToken { Token = CustomerToken });
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
								var dataResponses = JsonDeserializeObject<Model.CustomerPolicyModel[]>(restResult.Content);
								if (dataResponses != null && dataResponses.Any())
								{
									return dataResponses;
								}
								else
								{
									throw new Exception("ไม่พบ Policy Response");
								}
							}
							else
							{
								throw ManageWebApiException(restResult);
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.PolicyDetailResponse> GetDataPolicyDetail(long? PolicyId)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							if (PolicyId.HasValue)
							{
								var CustomerToken = Utility.GetCustomerToken();
								var PolicyToken = EncryptExtention.EncryptV2(PolicyId.ToString());
								var client = CreateRestClient(UrlApiJalvoTor, true);
								var request = new RestSharp.RestRequest("api/v1/GetDataPolicyDetail", RestSharp.Method.POST);
								request.AddHeader("Content-Type", "application/json");
								request.Timeout = ApiTimeOutMax;
								request.AddJsonBody(new Model.PolicyDetailRequest { CustomerToken = CustomerToken, PolicyToken = PolicyToken, OperateDate = DateTime.Now });
								var restResult = await client.ExecuteAsync(request);
								if (restResult.IsSuccessful)
								{
									var dataResponse = JsonDeserializeObject<Model.PolicyDetailResponse>(restResult.Content);
									if (dataResponse != null)
									{
										return dataResponse;
									}
									else
									{
										throw new Exception("ไม่พบ PolicyDetail Response");
									}
								}
								else
								{
									throw ManageWebApiException(restResult);
								}
							}
							else
							{
								throw new Exception("PolicyToken NotFound");
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.ResultCustomerTier> GetDataCustomerTier()
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							var CustomerToken = Utility.GetCustomerToken();
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/GetDataCustomerTier", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(new CustomerToken { Token = CustomerToken });
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
								var dataResponse = JsonDeserializeObject<Model.ResultCustomerTier>(restResult.Content);
								if (dataResponse != null)
								{
									return dataResponse;
								}
								else
								{
									throw new Exception("ไม่พบ CustomerTier Response");
								}
							}
							else
							{
								throw ManageWebApiException(restResult);
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.ResultPopupEvent> GetDataPopupEventInfo()
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							var CustomerToken = Utility.GetCustomerToken();
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/GetDataPopupEventInfo", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(new CustomerToken { Token = CustomerToken });
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
								var dataResponse = JsonDeserializeObject<Model.ResultPopupEvent>(restResult.Content);
								if (dataResponse != null)
								{
									return dataResponse;
								}
								else
								{
									return null;
								}
							}
							else
							{
								throw ManageWebApiException(restResult);
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}
				
				public static async Task RegisterPasscode(string NewCustomerToken, string Passcode)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							Model.Passcode.RegisterPasscode dataRequest = new Model.Passcode.RegisterPasscode();
							dataRequest.CustomerToken = NewCustomerToken;
							dataRequest.Passcode = EncryptExtention.EncryptV2(Passcode);
							dataRequest.DeviceInfo = Utility.GetDeviceInfo();
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/RegisterPasscode", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(dataRequest);
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
							}
							else
							{
								throw ManageWebApiException(restResult);
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}
				
				public static async Task UpdatePasscode(string Passcode)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							Model.Passcode.UpdatePasscode dataRequest = new Model.Passcode.UpdatePasscode();
							dataRequest.CustomerToken = Utility.GetCustomerToken();
							dataRequest.Passcode = EncryptExtention.EncryptV2(Passcode);
							dataRequest.DeviceInfo = Utility.GetDeviceInfo();
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/UpdatePasscode", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(dataRequest);
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
							}
							else
							{
								throw ManageWebApiException(restResult);
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task ChangePasscode(string Passcode, string NewPasscode)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							Model.Passcode.ChangePasscode dataRequest = new Model.Passcode.ChangePasscode();
							dataRequest.CustomerToken = Utility.GetCustomerToken();
							dataRequest.Passcode = EncryptExtention.EncryptV2(Passcode);
							dataRequest.NewPasscode = EncryptExtention.EncryptV2(NewPasscode);
							dataRequest.DeviceInfo = Utility.GetDeviceInfo();
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/UpdatePasscode", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(dataRequest);
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
							}
							else
							{
								throw ManageWebApiException(restResult);
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.Passcode.ResultVerifyPasscode> VerifyPasscode(string Passcode)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							Model.Passcode.VerifyPasscode dataRequest = new Model.Passcode.VerifyPasscode();
							dataRequest.CustomerToken = Utility.GetCustomerToken();
							dataRequest.Passcode = EncryptExtention.EncryptV2(Passcode);
							dataRequest.DeviceInfo = Utility.GetDeviceInfo();
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/VerifyPasscode", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(dataRequest);
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
								var dataResponse = JsonDeserializeObject<Model.Passcode.ResultVerifyPasscode>(restResult.Content);
								if (dataResponse != null)
								{
									return dataResponse;
								}
								else
								{
									throw new Exception("Verify Passcode Response NotFound");
								}
							}
							else
							{
								throw ManageWebApiException(restResult);
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.Passcode.ResultVerifyAndSendOTPPasscode> VerifyAndSendOTPPasscode(string Passcode)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							Model.Passcode.VerifyAndSendOTPPasscode dataRequest = new Model.Passcode.VerifyAndSendOTPPasscode();
							dataRequest.CustomerToken = Utility.GetCustomerToken();
							dataRequest.Passcode = EncryptExtention.EncryptV2(Passcode);
							dataRequest.DeviceInfo = Utility.GetDeviceInfo();
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/VerifyAndSendOTPPasscode", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(dataRequest);
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
								var dataResponse = JsonDeserializeObject<Model.Passcode.ResultVerifyAndSendOTPPasscode>(restResult.Content);
								if (dataResponse != null)
								{
									return dataResponse;
								}
								else
								{
									throw new Exception("Verify-SendOTP Passcode Response NotFound");
								}
							}
							else
							{
								throw ManageWebApiException(restResult);
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<byte[]> DownloadFilePdf(string fileUrl)
				{
                    try
                    {
                        if (Utility.CheckInternetConnection())
                        {
                            if (fileUrl.IsNotNull())
                            {
                                var client = CreateRestClient(fileUrl, true);
                                var request = new RestSharp.RestRequest(RestSharp.Method.GET);
                                request.Timeout = ApiTimeOutMax;
                                var restResult = await client.ExecuteAsync(request);
                                if (restResult.IsSuccessful)
                                {
                                    return restResult.RawBytes;
                                }
                                else
                                {
                                    throw new Exception("Unable to Download File");
                                }
                            }
                            else
                            {
                                throw new Exception("ไม่พบ FileUrl");
                            }
                        }
                        else
                        {
                            throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ManagementException(ex);
                    }
				}

				public static async Task<ResultApplicationVersion> CheckApplicationVersion()
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							RequestApplicationVersion data = new RequestApplicationVersion();
							data.ApplicationCode = ApplicationCode;
							if (Device.RuntimePlatform == "iOS")
							{
								data.Platform = "iOs";
							}
							else if (Device.RuntimePlatform == "Android")
							{
								data.Platform = "Android";
							}
							else
							{
								data.Platform = Device.RuntimePlatform;
							}
							data.Version = Xamarin.Essentials.AppInfo.VersionString;

							var client = CreateRestClient(Url_MobileMaintenanceAPI, false);
							var request = new RestSharp.RestRequest("api/AppVersion", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(data);
							var restResult = await client.ExecuteAsync<ResultApplicationVersion>(request);
							if (restResult.IsSuccessful)
							{
								return restResult.Data;
							}
							else
							{
								if (restResult.Data != null && restResult.Data.ErrorMessage.IsNotNull())
								{
									throw new Exception(restResult.Data.ErrorMessage ?? "");
								}
								else if (restResult.ResponseStatus == RestSharp.ResponseStatus.Error || restResult.ResponseStatus == RestSharp.ResponseStatus.TimedOut)
								{
									throw new Exception("WebApi Error : " + restResult.ErrorMessage);
								}
								else
								{
									throw new Exception($"WebApi Status : {(int)restResult.StatusCode} - {restResult.StatusDescription}");
								}
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<ResultApplicationMaintenance> CheckApplicationMaintenance()
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							var client = CreateRestClient(Url_MobileMaintenanceAPI, false);
							var request = new RestSharp.RestRequest("api/Maintenance", RestSharp.Method.GET);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddParameter("ApplicationCode", ApplicationCode, RestSharp.ParameterType.QueryString);
							var restResult = await client.ExecuteAsync<ResultApplicationMaintenance>(request);
							if (restResult.IsSuccessful)
							{
								return restResult.Data;
							}
							else
							{
								if (restResult.Data != null && restResult.Data.ErrorMessage.IsNotNull())
								{
									throw new Exception(restResult.Data.ErrorMessage ?? "");
								}
								else if (restResult.ResponseStatus == RestSharp.ResponseStatus.Error || restResult.ResponseStatus == RestSharp.ResponseStatus.TimedOut)
								{
									throw new Exception("WebApi Error : " + restResult.ErrorMessage);
								}
								else
								{
									throw new Exception($"WebApi Status : {(int)restResult.StatusCode} - {restResult.StatusDescription}");
								}
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.HappyLifeClub.PrivilegeRedeemResponse> HappyLifeClubPrivilegeRedeem(int? PrivilegeId)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							Model.HappyLifeClub.PrivilegeRedeemRequest dataRequest = new Model.HappyLifeClub.PrivilegeRedeemRequest();
							dataRequest.NameId = Utility.GetCustomerToken();
							dataRequest.PrivilegeId = PrivilegeId;

							var client = CreateRestClient(UrlApiEddy_Privilege, true);
							var request = new RestSharp.RestRequest("api/privilege/redeem", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(dataRequest);
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
								var result = JsonDeserializeObject<Model.ProcessResultObj<Model.HappyLifeClub.PrivilegeRedeemResponse>>(restResult.Content);
								if (result != null && result.Data != null)
								{
									if (result.IsSuccess)
									{
										return result.Data;
									}
									else
									{
										throw new Exception(result.ErrorMessage);
									}
								}
								else
								{
									throw new Exception("Response PrivilegeRedeem NotFound");
								}
							}
							else
							{
								throw ManageWebApiException(restResult);
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task<Model.Payment.ThaiQRTransaction> WebApiPaymentThaiQRCheckTransaction(string PaymentReferense)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							if (PaymentReferense.IsNotNull())
							{
								var dataRequest = new CheckPaymentTran_Param();
								dataRequest.OrderRef = PaymentReferense;
								var client = CreateRestClient(UrlApiHappyService, true);
								var request = new RestSharp.RestRequest("lornevia/checkPaymentTran", RestSharp.Method.POST);
								request.AddHeader("Content-Type", "application/json");
								request.Timeout = ApiTimeOutMax;
								request.AddJsonBody(dataRequest);
								var restResult = await client.ExecuteAsync(request);
								if (restResult.IsSuccessful)
								{
									var results = ModifyResponseApiSuccess<Model.Payment.ThaiQRTransaction>(restResult);

									if (results != null && results.SUCCESS_FLG.IsNotNull())
									{
										return results;
									}
									else
									{
										throw new Exception("ไม่พบ Payment Transaction");
									}
								}
								else
								{
									throw ManageWebApiException(restResult);
								}
							}
							else
							{
								throw new Exception("ไม่พบ Payment Referense");
							}
						}
						else
						{
							throw new Exception("พบไม่การเชื่อมต่อ Internet" + Environment.NewLine + "กรุณาตรวจสอบการเชื่อมต่อ Internet ของท่าน");
						}
					}
					catch (Exception ex)
					{
						throw ManagementException(ex);
					}
				}

				public static async Task SendLogSentry(string Title, Exception exception, Dictionary<string, string> dataDic = null)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							var data = new CustomerApp.Model.LogSentry();
							data.CustomerToken = Utility.GetCustomerTokenOrNull();
							data.Platform = Utility.GetPlatform();
							data.Version = Xamarin.Essentials.AppInfo.VersionString + "(" + Xamarin.Essentials.AppInfo.BuildString + ")";
							data.Title = Title;
							data.ErrorMessage = exception.Message;
							data.StackTrace = exception.StackTrace;
							data.DeviceInfo = Utility.GetDeviceInfo();
							if (dataDic != null && dataDic.Any())
							{
								List<Model.LogSentryData> List_Data = new List<Model.LogSentryData>();
								foreach (var pair in dataDic)
								{
									List_Data.Add(new Model.LogSentryData { Key = pair.Key, Value = pair.Value });
								}
								data.Data = List_Data.ToArray();
							}
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/SendLogSentry", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(data);
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
							}
							else
							{
							}
						}
						else
						{
						}
					}
					catch
					{
					}
				}

				public static async Task SendLogSentry(string ErrorMessage)
				{
					try
					{
						if (Utility.CheckInternetConnection())
						{
							var data = new CustomerApp.Model.LogSentry();
							data.CustomerToken = Utility.GetCustomerTokenOrNull();
							data.Platform = Utility.GetPlatform();
							data.Version = Xamarin.Essentials.AppInfo.VersionString;
							data.ErrorMessage = ErrorMessage ?? "";
							var client = CreateRestClient(UrlApiJalvoTor, true);
							var request = new RestSharp.RestRequest("api/v1/SendLogSentry", RestSharp.Method.POST);
							request.AddHeader("Content-Type", "application/json");
							request.Timeout = ApiTimeOutMax;
							request.AddJsonBody(data);
							var restResult = await client.ExecuteAsync(request);
							if (restResult.IsSuccessful)
							{
							}
							else
							{
							}
						}
						else
						{
						}
					}
					catch
					{
					}
				}
				
				private static T JsonDeserializeObject<T>(string JsonInput) where T : class
				{
					try
					{
						if (JsonInput.IsNotNull())
						{
							var Result = JsonConvert.DeserializeObject<T>(JsonInput);
							if (Result != null)
							{
								return Result;
							}
							else
							{
								return default(T);
							}
						}
						else
						{
							return default(T);
						}
					}
					catch (Exception ex)
					{
						throw ex;
					}
                }

				private static Exception ManagementException(Exception ex)
				{
					throw new Exception(ex.Message ?? "");
				}

				private static T ModifyResponseApiSuccess<T>(RestSharp.IRestResponse response) where T : class
				{
					if (response != null && response.Content != null)
					{
						var Gateway = JsonDeserializeObject<HPLGatewayResponse>(response.Content);
						if (Gateway != null)
						{
							if (Gateway.Status == true)
							{
								if (Gateway.Output.IsNotNull())
								{
									if (Gateway.Output.Contains("IsSuccess") && Gateway.Output.Contains("ErrorMessage"))
									{
										ProcessResultObj<T> ProcessResultObj = JsonDeserializeObject<ProcessResultObj<T>>(Gateway.Output);
										if (ProcessResultObj.IsSuccess == true)
										{
											return ProcessResultObj.Data;
										}
										else
										{
											throw new Exception(ProcessResultObj.ErrorMessage);
										}
									}
									else if (Gateway.Output.Contains("errorMessage"))
									{
										var eResult = Newtonsoft.Json.Linq.JObject.Parse(Gateway.Output);
										throw new Exception(eResult["errorMessage"].ToString());
									}
									else
									{
										var Result = JsonDeserializeObject<T>(Gateway.Output);
										return Result;
									}
								}
								else
								{
									return default(T);
								}
							}
							else
							{
								throw new Exception(Gateway.TextError.IsNotNull() ? Gateway.TextError : "ไม่สามารถเชื่อมต่อ WebApi ได้กรุณาลองใหม่อีกครั้ง");
							}
						}
						else
						{
							throw new Exception("GatewayResponse NotFound");
						}
					}
					else
					{
						return default(T);
					}
				}

				private static Exception ManageWebApiException(RestSharp.IRestResponse response, bool ReplaceNewLine = false)
				{
					ProcessResult ModifyResponse = ModifyResponseApiError(response);
					if (ModifyResponse != null && ModifyResponse.Successed == false && ModifyResponse.ErrorMessage.IsNotNull())
					{
						if (ReplaceNewLine)
						{
							return new Exception(ModifyResponse.ErrorMessage.Replace("\r\n", "") ?? "");
						}
						else
						{
							return new Exception(ModifyResponse.ErrorMessage ?? "");
						}
					}
					else if ((response.ResponseStatus == RestSharp.ResponseStatus.Error || response.ResponseStatus == RestSharp.ResponseStatus.TimedOut || response.ResponseStatus == RestSharp.ResponseStatus.Aborted) && response.ErrorMessage.IsNotNull())
					{
						return new Exception("WebApi Error : " + response.ErrorMessage);
					}
					else
					{
						return new Exception($"WebApi Status : {(int)response.StatusCode} - {response.StatusDescription}");
					}
				}

				private static ProcessResult ModifyResponseApiError(RestSharp.IRestResponse response)
				{
					try
					{
						if (response != null && response.Content != null)
						{
							var OldResult = JsonDeserializeObject<ProcessResult>(response.Content);
							return OldResult;
						}
						else
						{
							return null;
						}
					}
					catch
					{
						return null;
					}
				}

				private static RestSharp.RestClient CreateRestClient(string uriRequest, bool VerifySSLPinning = true)
				{
					var client = new RestSharp.RestClient(uriRequest);
					if (VerifySSLPinning)
					{
                        client.RemoteCertificateValidationCallback = SSLPinningValidator.SSLCertificateValidation;
                    }
					return client;
				}


    }
}
