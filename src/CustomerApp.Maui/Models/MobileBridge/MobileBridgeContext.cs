/*
 * Holds the context passed to the mobile bridge: the native-app flag, app version, user, optional
 * custom data and access token.
 */
using System.Text.Json.Serialization;

namespace CustomerApp.Models.MobileBridge;

public record MobileBridgeContext
{
    public required bool IsNativeApp { get; set; }

    public required string MobileAppVersion { get; set; }

    public required User User { get; set; }

    public Dictionary<string, object>? CustomData { get; set; }

    /// <summary>
    /// The token is init-only, so it cannot change after the record is built.
    /// </summary>
    public required string AccessToken { get; init; }
}
