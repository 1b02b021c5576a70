/*
 * Shows a web page from a caller-supplied URL inside a popup with a title, a loading bar, a back
 * button and a close button. Navigation events from the web view drive the UI: Navigating shows
 * the bar, and Navigated hides it and shows the back button only while the web view has history to
 * return to.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CustomerApp.Views.LogIn{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupRegister : PopupPage
    {
        private bool FlagClick = true;
        private string dug = "";
        public PopupRegister(string Title,string URL)
        {
            InitializeComponent();
            LbTitle.Text = Title;
            /*กรณีอยากได้ Event Load */
            WebTestHtml.Navigating += WebTestHtml_Navigating;
            WebTestHtml.Navigated += WebTestHtml_Navigated;  
            
            WebTestHtml.HorizontalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.VerticalOptions = LayoutOptions.FillAndExpand;
            WebTestHtml.MinimumWidthRequest = 100;
            WebTestHtml.MinimumHeightRequest =100;
            WebTestHtml.Source = URL;
            LoadProgerss.Progress = 0;

            var tap_Result_1 = new TapGestureRecognizer();
            tap_Result_1.Tapped += (s, e) => {  
                // This tap only has an effect when there is history, because Navigated hides the
                // button otherwise.
                WebTestHtml.GoBack();           
            };
            btnBack.GestureRecognizers.Add(tap_Result_1);

            var tap_Result = new TapGestureRecognizer();
            tap_Result.Tapped += (s, e) => {  
                // The popup is removed without animation, and the call is not awaited.
                Navigation.RemovePopupPageAsync(this, false);
            };
            btnClose.GestureRecognizers.Add(tap_Result);
        }
     
         /// <summary>
        /// เมื่อ Load web เสร็จแล้ว
        /// </summary>
       
        private void WebTestHtml_Navigated(object sender, WebNavigatedEventArgs e)
        {
            LoadProgerss.IsVisible = false;
            // Resetting to 0 means the next Navigating starts the bar again from empty.
            LoadProgerss.Progress = 0;
            #region ถ้าสามารถย้อนกลับได้
            if (WebTestHtml.CanGoBack)
            {              
                btnBack.IsVisible =true;
            }
            else{
                btnBack.IsVisible = false;
            }
            #endregion
        }

         /// <summary>
        /// แสดงแถบโหลด ระหว่างกำลัง load web อยู่
        /// </summary>
        
        private void WebTestHtml_Navigating(object sender, WebNavigatingEventArgs e)
        {
            LoadProgerss.IsVisible =true;
            LoadProgerss.Progress = LoadProgerss.Progress + 1;
        }
    }
}
