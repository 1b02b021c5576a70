// Missing page that education opens: the education plans the server recommends for the data entered, with their yearly premium.
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Controller;
using CustomerApp.Model;
using CustomerApp.PublicClass;
using CustomerApp.Utilitys.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace CustomerApp.Views.InsurancePlan
{
    public partial class educationSearch : ContentPage
    {
        readonly List<ProductRecommendationModel> PlanData;
        readonly V_CAL_PREM_MODEL ParamData;

        public educationSearch(List<ProductRecommendationModel> _planData, V_CAL_PREM_MODEL _data)
        {
            InitializeComponent();
            TabMenuModel = MainControl.SetResposiveMainMenu(TabMenuModel, Navigation, "educationSearch", this, true, false, false);
            BindingContext = TabMenuModel;
            PlanData = _planData;
            ParamData = _data;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                await PopupExtension.ShowLoading();
                var jsonDoc = JObject.Parse(await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/CalRecommendProduct/", ParamData));
                if (jsonDoc["status"].ToString() != "True")
                {
                    await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาด" + jsonDoc["textError"], "OK");
                    return;
                }
                var RecomData = JsonConvert.DeserializeObject<V_PRODUCT_MODEL>(jsonDoc["output"].ToString());
                if (!RecomData.ProcessResult.Successed)
                {
                    await DisplayAlert("แจ้งเตือน", RecomData.ProcessResult.ErrorMessage, "OK");
                    return;
                }
                var planList = (RecomData.V_PRODUCT_RECOMMEND_Collection ?? new List<V_PRODUCT_RECOMMEND>()).Select(x => x.PLAN_ID.Trim().ToUpper()).ToList();
                IEnumerable<ProductRecommendationModel> planMatching = PlanData.Where(x => planList.Contains(x.PlanID.Trim().ToUpper())).ToList();
                if (!planMatching.Any())
                {
                    await DisplayAlert("แจ้งเตือน", RecomData.MSG_NOTFOUND ?? "ไม่มีแบบประกันที่เข้ากับข้อมูลที่ท่านเลือก", "OK");
                    return;
                }
                ProductRecommendationUtility.ModifyProductPremium(ref planMatching, RecomData);
                Product_List.ItemsSource = planMatching.ToList();
            }
            catch (Exception)
            {
                await DisplayAlert("แจ้งเตือน", "เกิดข้อผิดพลาดในการเชื่อมต่อ กรุณาลองใหม่ภายหลัง", "OK");
            }
            finally
            {
                await PopupExtension.HideLoading();
            }
        }

        private void ProductDetail_Tapped(object sender, EventArgs e)
        {
            if (((TappedEventArgs)e).Parameter is string url)
                Device.OpenUri(new Uri(url));
        }
    }
}
