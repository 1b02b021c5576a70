// Stand-in for Plugin.Fingerprint: the phone's answer "biometrics" is "true" (recognised, the default), "false" (not recognised) or "none" (no sensor).
using System.Threading.Tasks;
using CustomerApp.Stubs;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        internal readonly string Title, Reason;

        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string CancelTitle { get; set; }
        public string FallbackTitle { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; internal set; }
    }
}

namespace Plugin.Fingerprint
{
    public class CrossFingerprint
    {
        public static CrossFingerprint Current { get; } = new CrossFingerprint();

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(Phone.Answer("biometrics", "true") != "none");

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration configuration)
        {
            Phone.Do($"biometrics: {configuration.Title} {configuration.Reason}");
            return Task.FromResult(new FingerprintAuthenticationResult { Authenticated = Phone.Answer("biometrics", "true") == "true" });
        }
    }
}
