// Missing own helper: the customer's notifications (HS lornevia/GetNotification), split for the screens, and the bell's badge count.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerApp.Controller;
using CustomerApp.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CustomerApp.PublicClass
{
    public static class GetNotification
    {
        static async Task<List<NotificationModel>> LoadAsync()
        {
            if (string.IsNullOrWhiteSpace(UserId.MyProperty)) return new List<NotificationModel>();
            string jsonDocs = await publicClassApi.PostDataApiAsync2(publicClassApi.UrlApiHappyService, "lornevia/GetNotification", new { NameId = UserId.MyProperty });
            JObject jsonDoc = JObject.Parse(jsonDocs);
            if (jsonDoc["status"].ToString() != "True")
                throw new Exception(jsonDoc["textError"]?.ToString());
            var list = JsonConvert.DeserializeObject<List<NotificationModel>>(jsonDoc["output"].ToString()) ?? new List<NotificationModel>();
            BadgeNumber.MyProperty = list.Count(n => n.READ_FLG != "Y");
            if (MainControl.thisModel.Any()) MainControl.ChangeBadge();
            return list;
        }

        public static async Task<Tuple<List<NotificationModel>, List<NotificationModel>, bool>> AsyncNotification()
        {
            var list = await LoadAsync();
            return Tuple.Create(list.Where(n => n.NOTIFICATION_GROUP != "NEWS").ToList(), list.Where(n => n.NOTIFICATION_GROUP == "NEWS").ToList(), BadgeNumber.MyProperty > 0);
        }

        public static async Task<Tuple<List<NotificationModel>, bool>> AsyncNoteNotification()
        {
            var list = (await LoadAsync()).Where(n => n.SAVE_FLG == "Y").ToList();
            return Tuple.Create(list, list.Any());
        }
    }
}
