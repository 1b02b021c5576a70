/*
 * Identifies a device installation to create or update; all four strings must be set at
 * initialization and cannot change afterwards.
 */
namespace CustomerApp.Models;

public class UpsertInstallationRequest
{
    public required string InstallationId { get; init; }
    public required string Platform { get; init; }
    public required string DeviceToken { get; init; }
    public required string AppVersion { get; init; }
}
