// The app's Firebase Cloud Messaging service, missing from the sources: it keeps the phone's registration token under the key NotificationService reads ("DeviceToken") for the notification hub.
using Firebase.Messaging;

namespace CustomerApp.Platforms.Android;

public class FirebaseService : FirebaseMessagingService
{
    public override void OnNewToken(string token) => Preferences.Default.Set("DeviceToken", token);
}
