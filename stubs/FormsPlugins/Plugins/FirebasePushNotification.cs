// Stand-in for Plugin.FirebasePushNotification: topics kept, a token kept in the settings file, and Open(data) for the phone to deliver a tapped notification.
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Stubs;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public string Token { get; internal set; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs { }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; internal set; }
    }

    public class FirebasePushNotificationErrorEventArgs : EventArgs { }

    public class CrossFirebasePushNotification
    {
        public static CrossFirebasePushNotification Current { get; } = new CrossFirebasePushNotification();

        readonly List<string> topics = new List<string>();

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived, OnNotificationDeleted;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened, OnNotificationAction;
        public event EventHandler<FirebasePushNotificationErrorEventArgs> OnNotificationError;

        public string Token
        {
            get
            {
                if (Phone.Get("push.token") == null) Phone.Set("push.token", Guid.NewGuid().ToString("N"));
                return Phone.Get("push.token");
            }
        }

        public string[] SubscribedTopics => topics.ToArray();

        public void Subscribe(string topic)
        {
            Phone.Do("push subscribe: " + topic);
            if (!topics.Contains(topic)) topics.Add(topic);
        }

        public void Unsubscribe(string topic)
        {
            Phone.Do("push unsubscribe: " + topic);
            topics.Remove(topic);
        }

        public void Open(IDictionary<string, object> data) =>
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs { Data = data });
    }
}
