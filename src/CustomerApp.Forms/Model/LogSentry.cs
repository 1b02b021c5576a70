/*
 * Describes an error report as plain properties: customer token, platform, version, message,
 * title, stack trace, a DeviceInformation value and extra key/value pairs, which LogSentryData
 * supplies as Key and Value strings.
 */
using System;
using Newtonsoft.Json;

namespace CustomerApp.Model
{
    public class LogSentry
    {
        public string CustomerToken { get; set; }

        public string Platform { get; set; }

        public string Version { get; set; }

        public string ErrorMessage { get; set; }

        public string Title { get; set; }

        public string StackTrace { get; set; }

        public DeviceInformation DeviceInfo { get; set; }

        /// <summary>
        /// Nothing initialises this array, so it stays null until a caller assigns one.
        /// </summary>
        public LogSentryData[] Data { get; set; }

    }

    public class LogSentryData
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

}
