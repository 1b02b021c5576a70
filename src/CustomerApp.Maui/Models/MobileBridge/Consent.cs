/*
 * Records the user's marketing and analytics consent choices; both must be set.
 */
using System.Text.Json.Serialization;

namespace CustomerApp.Models.MobileBridge;

public class Consent
{
    public required bool Marketing { get; set; }

    public required bool Analytics { get; set; }
}
