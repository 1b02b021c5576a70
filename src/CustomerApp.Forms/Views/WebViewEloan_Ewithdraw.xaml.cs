/*
 * Hosts a web view whose JavaScript sends native code string triples (action, argument, extra),
 * and dispatches each one to camera, gallery, PDF, dialer, alert popups, navigation or a follow-up
 * survey page. The two-argument constructor sets up the loan and withdraw flow, with a back button
 * that follows which web step is showing. The one-argument constructor shows a survey URL with
 * only a close icon. Results go back to the page by evaluating named JavaScript functions, with
 * arguments passed through EscapeJs. Tap handlers share FlagClick so that repeated taps are
 * ignored while navigation is awaited.
 */
using CustomerApp.PublicClass;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using CustomerApp.Utilitys;
using System.Diagnostics.Contracts;
using CustomerApp.Controls;
using static CustomerApp.Controls.DeviceFeaturesHelper;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Newtonsoft.Json;
using CustomerApp.Views.CustomerProfile;
using Plugin.Fingerprint;
using System.Web;
using FFImageLoading;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace CustomerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewEloan_Ewithdraw : ContentPage
    {
        /// <summary>
        /// Created only in SetUrlWebView; the CAMERA, GALLERY, PDF and PDF_URL actions call into
        /// it.
        /// </summary>
        private DeviceFeaturesHelper _deviceFeaturesHelper;

        /// <summary>
        /// Cleared while a tap handler awaits navigation and set again afterwards, so a second tap
        /// during that await does nothing.
        /// </summary>
        bool FlagClick = true;

        /// <summary>
        /// Starts true, so on platforms other than Android the CALL action dials without a
        /// permission check; on Android it holds the latest phone permission result.
        /// </summary>
        bool permisStatus = true;
        /// <summary>
        /// Parsed from param3 when page8 or page7 reports completion, then sent to
        /// Check_TouchPoint.
        /// </summary>
        int policy_Id;
        string _Url;

        /// <summary>
        /// Holds param2 of that same completion message ("loan" or "withdraw").
        /// </summary>
        string touchpointKey = "";
        /// <summary>
        /// Sets no source and registers no handlers, so the web view stays empty.
        /// </summary>
        public WebViewEloan_Ewithdraw()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            


        }

        /// <summary>
        /// Entry point for the loan and withdraw flow, where the back arrow is wired to the web
        /// page's steps.
        /// </summary>
        public WebViewEloan_Ewithdraw(string url, string lbHead)
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            SetUrlWebView(url, lbHead);
        }

        public WebViewEloan_Ewithdraw(string urlTouchPoint)
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            SetUrlWebViewTouchPoint(urlTouchPoint);
        }

        private void SetUrlWebView(string url,string lbHead)
        {
            WebTestHtml.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.VerticalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.Source = url;
            LbTitle.Text = lbHead;
            // Both locals are captured by the closures below and live as long as the page;
            // param1_Test is the last step the web reported and Page_Start is the step where the
            // flow began.
            string param1_Test = "";
            string Page_Start = "";
            WebTestHtml.RegisterAction((param1, param2, param3) =>
            {
                // Page_Start is set once, from the first message that is not an alert and not
                // elon_page10; page2 maps to page1 and page3 to page2. For example, if the first
                // message is "page3", Page_Start becomes "page2", so a back tap while on page2
                // leaves the page.
                if (Page_Start == "" && param1 != "ALERT" && param1 != "elon_page10") { 
                    Page_Start = param1 == "page2" ? "page1" : ( param1 == "page3" ? "page2" : param1);
                }
                // From elon_page10 the tracked step becomes page2, so the next back tap asks the
                // web to show page2.
                if(param1 == "elon_page10")
                {
                    param1_Test = "page2";
                }else if (param1 != "ALERT" && param1 != "GALLERY" && param1 != "CAMERA" && param1 != "PDF" && param1 != "PDF_URL")
                {
                    param1_Test = param1;
                }
                // Every message is dispatched, whether or not it changed the tracked step.
                ExecuteActionFromJavascript(param1, param2, param3);
            }
                );
            _deviceFeaturesHelper = new DeviceFeaturesHelper();

            imageBack.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        
                        // At the starting step there is no earlier web step, so back leaves this
                        // page.
                        if (Page_Start == param1_Test)
                        {
                            await Navigation.PopAsync();
                        }else if (param1_Test.Contains("page") || param1_Test == "add-book-bank")
                        {
                            ExecuteActionFromJavascript(param1_Test, "BACK", "");
                            // Clearing the step after page10 makes the next back tap pop the page,
                            // unless the web reports another step first.
                            if (param1_Test == "page10")
                            {
                                param1_Test = "";
                            }
                        }
                        else
                        {
                            await Navigation.PopAsync();
                        }
                        FlagClick = true;

                    }
                })
            });

            homeicon.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        // Puts LandingPage directly beneath this page and then pops, so the user
                        // lands there; earlier pages stay below it in the stack.
                        Navigation.InsertPageBefore(new LandingPage(), this);
                        await Navigation.PopAsync();
                        FlagClick = true;
                    }
                })
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance and only shows a popup; the page still loads.
            if (!publicClassApi.CheckConnect())
            {
                Navigation.PushPopupAsync(new PopUpInternetPage());
            }
        }

        private void SetUrlWebViewTouchPoint(string url)
        {
            WebTestHtml.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.VerticalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.Source = url;
            LbTitle.Text = "แบบสำรวจความพึงพอใจ";
            // In survey mode there is no back arrow, and the home icon becomes a close button with
            // the same landing-page behaviour.
            imageBack.IsVisible = false;
            homeicon.Source = "closeIcon";


            
            homeicon.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (FlagClick)
                    {
                        FlagClick = false;
                        Navigation.InsertPageBefore(new LandingPage(), this);
                        await Navigation.PopAsync();
                        FlagClick = true;
                    }
                })
            });
        }

        /// <summary>
        /// Checks run top to bottom and the first match wins. For example, any non-null action
        /// whose param2 is "BACK" reaches the Xamarin_To_Web_Page branch before the elon_page10
        /// check. Because the method is async void, all errors are handled by the catch at the end.
        /// </summary>
        private async void ExecuteActionFromJavascript(string param1, string param2, string param3)
        {
            try
            {

            if(param1 != null && param1.Equals("CAMERA"))
            {
                DeviceFeaturesHelper.OutputPathImg resultTEMP = await _deviceFeaturesHelper.TakePhoto(this);
                if (resultTEMP != null)
                {
                    // Builds a data URI of the form data:<content type>;base64,<data> that the
                    // page can use directly.
                    string result = "data:" + resultTEMP.FileContentType + ";base64," + resultTEMP.Base64;

                    // Every value is escaped because it is spliced into a single-quoted JavaScript
                    // string literal.
                    await WebTestHtml.EvaluateJavaScriptAsync("Xamarin_To_Web_CAM('" + EscapeJs(result) + "','" + EscapeJs(resultTEMP.FileName) + "','" + EscapeJs(resultTEMP.FileContentType) + "')");
                }
            }
            else if(param1 != null && param1.Equals("GALLERY"))
            {
                OutputPathImg resultTEMP = await _deviceFeaturesHelper.SelectPhoto(this);
                if (resultTEMP != null)
                {
                    string result = "data:" + resultTEMP.FileContentType + ";base64," + resultTEMP.Base64;

                    await WebTestHtml.EvaluateJavaScriptAsync("Xamarin_To_Web_Photo('" + EscapeJs(result) + "','" + EscapeJs(resultTEMP.FileName) + "','" + EscapeJs(resultTEMP.FileContentType) + "')");
                }
            }
            else if (param1 != null && param1.Equals("PDF") && param2 != "")
            {
                // The preview opens only when the helper returns a non-null result; the PDF bytes
                // themselves come from param2, and param3 is passed on as the file name.
                String resultTEMP = await _deviceFeaturesHelper.TakeShowPDF(this);
                if (resultTEMP != null)
                {
                    Byte[] sPDFDecoded;
                    try
                    {
                         // Invalid base64 becomes an exception with a user-facing message, which
                         // the outer catch logs and shows in an alert.
                         sPDFDecoded = Convert.FromBase64String(param2);

                    }
                    catch
                    {
                        throw new Exception("ไม่สามารถ Download PDF ได้กรุณาลองใหม่อีกครั้ง");
                    }
                    // The stream is disposed only after the preview call completes.
                    using (var contents = new MemoryStream(sPDFDecoded))
                    {

                        await Utility.PDFPreview(param3, "application/pdf", contents , PDFOpenContext.InApp);

                    }
                }
            }
            else if (param1 != null && param1.Equals("PDF") && param2 == "")
            {
                // An empty payload only produces a warning alert on the main thread, shown through
                // the app's main page.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Current.MainPage.DisplayAlert("คำเตือน", "เกิดข้อผิดพลาด", "ตกลง");
                });
            }
            else if (param1 != null && param1.Equals("PDF_URL") && param2 != "")
            {
                // The URL is passed back to the page only when the helper returns a non-null
                // result.
                String resultTEMP = await _deviceFeaturesHelper.TakePDF(this);
                if (resultTEMP != null)
                {
                    await WebTestHtml.EvaluateJavaScriptAsync("Xamarin_To_Web_PDF('" + EscapeJs(param2) + "')");
                }

            }
            else if (param1 != null && param1.Equals("PDF_URL") && param2 == "")
            {
                String resultTEMP = await _deviceFeaturesHelper.TakePDF(this);
            }
            else if (param2 == "BACK" && param1 != null)
            {
                // Reached from the back arrow handler; the web page decides which screen to show
                // for this step.
                await WebTestHtml.EvaluateJavaScriptAsync("Xamarin_To_Web_Page('" + EscapeJs(param1) + "')");
            }
            else if (param1 == "elon_page10" && param2 != "BACK")
            {
                try
                {
                    // A non-numeric param2 makes int.Parse throw, and the catch falls back to the
                    // constructor without an id.
                    if (param2 != null && param2 != "")
                    {
                        await Navigation.PushAsync(new CustomerProfile.InsuranceTakeLoan(int.Parse(param2)), false);
                    }
                    else
                    {
                        await Navigation.PushAsync(new CustomerProfile.InsuranceTakeLoan(), false);
                    }
                }
                catch (Exception ex)
                {
                        await Navigation.PushAsync(new CustomerProfile.InsuranceTakeLoan(), false);
                }

                }
            else if (param1 == "root")
            {
                await Navigation.PopAsync();
            }else if (param1 == "page8" && param2.Equals("loan") || (param1 == "page7" && param2.Equals("withdraw") && param3 != ""))
            {
                touchpointKey = param2;
                // A non-numeric param3 throws here, and the outer catch logs it and shows an
                // alert.
                policy_Id = int.Parse(param3);
                string _Url = await Check_TouchPoint(touchpointKey, policy_Id);
                if(_Url != "" && _Url != null)
                {
                    // On a non-empty link: wait 5 s, show the survey popup, replace the whole
                    // MainPage with a new stack rooted at the survey page (which drops this page),
                    // wait 1 s, then close the popup on the main thread.
                    await Task.Delay(5000);
                    await Navigation.PushPopupAsync(new PopupTouchPoint() , false);
                    await Task.Delay(1000);
                    Application.Current.MainPage = new CustomNavigationPage(new WebViewEloan_Ewithdraw(_Url));
                    await Task.Delay(1000);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PopupNavigation.Instance.PopAsync();
                    });

                }
            }else if (param1 == "CALL")
            {
                // The number to dial is fixed; the call is placed only if translation gives a
                // non-blank result.
                var tel = PhonewordTranslator.ToNumber("021234567");
                if (!string.IsNullOrWhiteSpace(tel))
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        permisStatus = await CheckAllowPermissions.CheckStatus(Plugin.Permissions.Abstractions.Permission.Phone);
                    }
                    if (permisStatus)
                    {
                        // IDialer comes from DependencyService; when no platform implementation is
                        // registered, the result is null and no call is made.
                        var dialer = DependencyService.Get<IDialer>();
                        if (dialer != null)
                            dialer.makeCall(tel);
                    }
                }

            }
            else if (param1 == "page11" && (param2 != null|| param2 !=""))
            {
                // page11 opens param2 in a separate PDF page that is pushed onto the stack.
                await Navigation.PushAsync(new WebShowPDF(param2, ""));
            }
            else if(param1 != null && param1.Equals("ALERT") && (param2 != null || param2 != "") && param3 == "ตกลง")
            {
                // A message containing newlines is split into lines and passed to the array
                // overload of PopupAlertText.
                if (param2.Contains("\n"))
                {
                    string[] text = param2.Split('\n');
                    await Navigation.PushPopupAsync(new PopupAlertText("คำเตือน", text, param3), false);
                }
                else
                {
                    await Navigation.PushPopupAsync(new PopupAlertText("คำเตือน", param2, param3), false);
                }
            }else if(param1 != null && param1.Equals("ALERTRoot") && (param2 != null || param2 != "") && param3 == "ตกลง")
            {
                // Puts LandingPage beneath this page before the popup, so a later pop from this
                // page goes to it.
                Navigation.InsertPageBefore(new LandingPage(), this);
                if (param2.Contains("\n"))
                {
                    string[] text = param2.Split('\n');
                    await Navigation.PushPopupAsync(new PopupAlertText("ALERTRoot", text, param3), false);
                }
                else
                {
                    await Navigation.PushPopupAsync(new PopupAlertText("ALERTRoot", param2, param3), false);
                }
            }
            else if (param1 != null && param1.Equals("ALERTPin") && (param2 != null || param2 != "") && param3 == "ตกลง")
            {
                    // Also clears UserLoginTime.MyProperty before putting LandingPage beneath this
                    // page.
                    UserLoginTime.MyProperty = "";
                    Navigation.InsertPageBefore(new LandingPage(), this);
                if (param2.Contains("\n"))
                {
                    string[] text = param2.Split('\n');
                    await Navigation.PushPopupAsync(new PopupAlertText("ALERTPin", text, param3), false);
                }
                else
                {
                    await Navigation.PushPopupAsync(new PopupAlertText("ALERTPin", param2, param3), false);
                }
            }
            else if (param1 != null && param1.Equals("ALERT3Row") && (param2 != null || param2 != "") && param3 == "ตกลง")
            {
                // The "ALERT3Row" title is used only for multi-line text; single-line text gets
                // the same title as ALERT.
                if (param2.Contains("\n"))
                {
                    string[] text = param2.Split('\n');
                    await Navigation.PushPopupAsync(new PopupAlertText("ALERT3Row", text, param3), false);
                }
                else
                {
                    await Navigation.PushPopupAsync(new PopupAlertText("คำเตือน", param2, param3), false);
                }

            }

        }
        catch (Exception ex)
            {
                // The Sentry send is started but not awaited; the user sees the exception message
                // at once.
                Task processSentry = publicClassApi.SendLogSentry("eloan_ewithdraw-executeaction-from-javascript", ex);
                await DisplayAlert("แจ้งเตือน", ex.Message, "ตกลง");
            }
        }

        /// <summary>
        /// Posts the key and policy id to the Getlink endpoint and returns the link when status is
        /// "True" and the output carries one; otherwise it returns "". Any failure shows an alert
        /// and returns "". The result is also stored in the _Url field.
        /// </summary>
        private async Task<string> Check_TouchPoint(string _touchpointKey, int _policy_Id)
        {
            try
            {
                _Url = "";
                BaseParameters<string, int> param = new BaseParameters<string, int>(_touchpointKey, _policy_Id);

                string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlTouchpoint, "Getlink", param);
                    Newtonsoft.Json.Linq.JObject jsonDoc = Newtonsoft.Json.Linq.JObject.Parse(jsonDocs);
                    if (jsonDoc != null)
                    {
                        // Json.NET renders a boolean true as "True", so this string comparison
                        // matches a JSON true status.
                        if (jsonDoc["status"].ToString() == "True")
                        {


                            // The output is re-parsed from its string form, so this works whether
                            // output is a nested object or a JSON-encoded string.
                            Newtonsoft.Json.Linq.JObject resourceSer = Newtonsoft.Json.Linq.JObject.Parse(jsonDoc["output"].ToString());
                            if (resourceSer != null)
                            {
                                _Url = resourceSer["link"].ToString();

                            }

                        return _Url;
                        }
                        else
                    {
                        return _Url;
                        
                    }

                    }
         
                return "";
                

            }
            catch (Exception ex)
            {
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
                return "";
            }
        }

        /// <summary>
        /// Backslashes are replaced first so that the backslashes added for quotes and line breaks
        /// are not doubled. For example, a'b\c becomes a\'b\\c. Null is returned as is, which adds
        /// nothing when concatenated.
        /// </summary>
        private static string EscapeJs(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }
    }
}
