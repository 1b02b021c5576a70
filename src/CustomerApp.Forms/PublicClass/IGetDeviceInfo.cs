/*
 * Declares a call that returns device details as a string list, plus an SDK-version check that
 * returns a bool.
 */
using System.Collections.Generic;

namespace CustomerApp.PublicClass
{
    public interface IGetDeviceInfo
    {
        List<string> GetDeviceInfo();
        bool CheckAndroidSDKVersion();
    }
}
