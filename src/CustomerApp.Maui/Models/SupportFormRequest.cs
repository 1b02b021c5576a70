/*
 * Builds a support form submission: the caller sets the required customer and issue fields, while
 * platform, OS version and app version are filled from the running device when the object is
 * created.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace CustomerApp.Models;

using Enums;

public sealed class SupportFormRequest
{
	public required string CustomerName { get; set; }
    public required string EmailAddress { get; set; }
    public required string VehicleRegistration { get; set; }
    public required string IssueType { get; set; }
    public required string Description { get; set; }
    /// <summary>
    /// These device values are read once per instance at construction and keep those values unless
    /// a setter overwrites them.
    /// </summary>
    public string Platform { get; set; } = DeviceInfo.Platform.ToString() ?? "Unknown";
    public string DeviceVersion { get; set; } = DeviceInfo.VersionString;
    public string AppVersion { get; set; } = VersionTracking.CurrentVersion;
    public SupportFormType SupportFormType { get; set; }
}
