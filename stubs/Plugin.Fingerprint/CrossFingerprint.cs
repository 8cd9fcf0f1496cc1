// Stand-in for Plugin.Fingerprint: the device has a fingerprint sensor, and the system's
// fingerprint prompt is an alert on Application.Current.MainPage with the request's title and
// reason; the host's user answers "OK" (recognised) or the cancel title.
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;

namespace Plugin.Fingerprint.Abstractions
{
    public enum AuthenticationType { None, Fingerprint, Face }
    public enum FingerprintAuthenticationResultStatus { Succeeded, Canceled }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }
        public string Title { get; }
        public string Reason { get; }
        public string CancelTitle { get; set; }
        public bool AllowAlternativeAuthentication { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
    }
}

namespace Plugin.Fingerprint
{
    public sealed class CrossFingerprint
    {
        public static CrossFingerprint Current { get; } = new CrossFingerprint();

        public Task<bool> IsAvailableAsync() => Task.FromResult(true);

        public Task<AuthenticationType> GetAuthenticationTypeAsync() => Task.FromResult(AuthenticationType.Fingerprint);

        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            // The cancellation token and AllowAlternativeAuthentication are ignored here. Only
            // Succeeded or Canceled can come back, where the plugin also reports failures such as
            // Failed or TooManyAttempts.
            bool lRecognised = await Application.Current.MainPage.DisplayAlert(authRequestConfig.Title, authRequestConfig.Reason, "OK", authRequestConfig.CancelTitle ?? "Cancel");
            return new FingerprintAuthenticationResult { Status = lRecognised ? FingerprintAuthenticationResultStatus.Succeeded : FingerprintAuthenticationResultStatus.Canceled };
        }
    }
}
