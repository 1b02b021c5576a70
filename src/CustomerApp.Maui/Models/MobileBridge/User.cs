/*
 * Pairs a user's email address with their consent choices; both are required.
 */
using System.Text.Json.Serialization;

namespace CustomerApp.Models.MobileBridge;

public class User
{
    public required Consent Consent { get; set; }

    public required string EmailAddress { get; set; }
}
