// Missing platform head: IEventTracker (Firebase Analytics on the phone), reported to the phone stand-in.
using System.Collections.Generic;
using System.Linq;
using CustomerApp.Stubs;
using CustomerApp.Utilitys;
using Xamarin.Forms;

[assembly: Dependency(typeof(CustomerApp.Platform.EventTracker))]
namespace CustomerApp.Platform
{
    public class EventTracker : IEventTracker
    {
        public void SendEvent(string eventId) => SendEvent(eventId, (IDictionary<string, string>)null);

        public void SendEvent(string eventId, string paramName, string value) => SendEvent(eventId, new Dictionary<string, string> { { paramName, value } });

        public void SendEvent(string eventId, IDictionary<string, string> parameters) =>
            Phone.Do("analytics event: " + eventId + (parameters == null ? "" : " " + string.Join(", ", parameters.Where(p => p.Value != null).Select(p => p.Key + "=" + p.Value))));

        public void SetScreenName(string screenName, string screenClass = null) => Phone.Do("analytics screen: " + screenName);

        public void SetUserProperty(string name, string value) => Phone.Do("analytics user property: " + name + "=" + value);

        public void SetEventUserID(string UserId) => Phone.Do("analytics user id: " + UserId);
    }
}
