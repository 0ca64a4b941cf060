/*
 * Checks whether a newer release of an app exists by downloading its Google Play details page,
 * pulling the "Current Version" text out with a regular expression and comparing it with the given
 * version using System.Version.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Net.Http;


namespace ComunicationProtocol {

    internal class GPVersionCheck {

        /// <summary>
        /// Any failure is swallowed and reported as false, including a failed request or an empty
        /// or unparsable version string that makes the Version constructor throw.
        /// </summary>
        public static async Task<bool> IsNewVersionAvailable(string currentVersion, string packageName) {
            try {
                var vLatest = new Version(await GetLatestVersionNumber(packageName));
                var vCurrent = new Version(currentVersion);
                return vLatest.CompareTo(vCurrent) > 0;
            } catch {
                // ignored
            }
            return false;
        }

        public static async Task<string> GetLatestVersionNumber(string _packageName) {
            var version = string.Empty;
            var url = "https://play.google.com/store/apps/details?id=" + _packageName;

            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            using (var handler = new HttpClientHandler()) {
                using (var client = new HttpClient(handler)) {
                    using (var responseMsg = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead)) {
                        if (!responseMsg.IsSuccessStatusCode) {
                            return "";
                        }
                        try {
                            var source = await responseMsg.Content?.ReadAsStringAsync();
                            // Group 1 captures the text between the inner span and the next '<'
                            // after the "Current Version" label; if the page layout does not
                            // match, the result stays the empty string.
                            var versionStringGroup = Regex.Match(
                                source,
                                "<div[^>]*>Current Version</div><span[^>]*><div[^>]*><span[^>]*>(.*?)<"
                            ).Groups[1];
                            if (versionStringGroup.Success)
                                version = versionStringGroup.Value.Trim();
                        } catch (Exception) {
                            return "";
                        }
                    }
                }
            }
            return version;
        }
    }
}
