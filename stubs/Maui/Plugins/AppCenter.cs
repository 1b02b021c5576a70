// Stand-in for Microsoft.AppCenter (+Crashes): crash reports go to PhoneLog ("crash ...").
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.StandIn;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) => PhoneLog.Ask($"appcenter start {string.Join(",", services.Select(s => s.Name))}");
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
            => PhoneLog.Ask($"crash {exception.GetType().Name}: {exception.Message}" + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"))));
    }
}
