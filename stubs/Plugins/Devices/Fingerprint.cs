// Stand-in for the Plugin.Fingerprint plug-in: the phone's reader answers as StandIn.Phone.Finger
// says ("ok": a finger that matches, "fail": one that doesn't, "none": no reader or no finger
// enrolled).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;
using StandIn;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAvailability
    {
        Available, NoImplementation, NoApi, NoPermission, NoSensor, NoFingerprint, Unknown, Denied
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown, Succeeded, FallbackRequested, Failed, Canceled, TooManyAttempts, UnknownError, NotAvailable, Denied
    }

    public class AuthenticationHelpTexts
    {
        public string MovedTooFast { get; set; }
    }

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
        public string FallbackTitle { get; set; }
        public bool AllowAlternativeAuthentication { get; set; }
        public AuthenticationHelpTexts HelpTexts { get; } = new AuthenticationHelpTexts();
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}

namespace Plugin.Fingerprint
{
    public class CrossFingerprint
    {
        public static CrossFingerprint Current { get; } = new CrossFingerprint();

        private static Func<Android.App.Activity> activityResolver;

        /// <summary>
        /// The resolver is only stored in this stub; the real plug-in calls it on Android to get
        /// the activity that shows its fingerprint dialog.
        /// </summary>
        public static void SetCurrentActivityResolver(Func<Android.App.Activity> resolver)
        {
            activityResolver = resolver;
        }

        public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(Phone.Finger == "none" ? FingerprintAvailability.NoFingerprint : FingerprintAvailability.Available);
        }

        public async Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return await GetAvailabilityAsync(allowAlternativeAuthentication) == FingerprintAvailability.Available;
        }

        /// <summary>
        /// The stub answers at once from Phone.Finger and ignores the token and the dialog texts,
        /// while the real plug-in prompts the user and can be cancelled.
        /// </summary>
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config, CancellationToken cancelToken = default)
        {
            Phone.Show("[huella] " + config.Reason + ": " + Phone.Finger);
            var result = new FingerprintAuthenticationResult();
            switch (Phone.Finger)
            {
                case "ok":
                    result.Status = FingerprintAuthenticationResultStatus.Succeeded;
                    break;
                case "fail":
                    result.Status = FingerprintAuthenticationResultStatus.Failed;
                    result.ErrorMessage = "Huella no reconocida";
                    break;
                default:
                    result.Status = FingerprintAuthenticationResultStatus.NotAvailable;
                    result.ErrorMessage = "Sin huella registrada";
                    break;
            }
            return Task.FromResult(result);
        }
    }
}
