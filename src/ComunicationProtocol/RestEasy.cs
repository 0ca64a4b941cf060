/*
 * Static HTTP helpers. Named sessions map to cached HttpClient instances, each with its own cookie
 * container, so cookies and default headers set through authAsync or addCookie carry over to later
 * calls that use the same session name. getURL and postUrl use those sessions, while getConcept,
 * postUrl2 and executePostRest create a new client for each call. Most calls block on .Result,
 * read the response body as UTF-8 and return either one string or a list of lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;


using NLog;

namespace ComunicationProtocol {
    public class RestEasy {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly object _object = new object();

        /// <summary>
        /// Maps each session name to its client; no code in this class removes entries, so each
        /// client and its cookies last for the rest of the process.
        /// </summary>
        private static Dictionary<String, HttpClient> factory = new Dictionary<string, HttpClient>();

        public static HttpClient getOrCreateSession(string session) {
            // A null session gets a new client that is not cached, so headers or cookies set on it
            // are not seen by any later call.
            if (session == null) {
                return new HttpClient();
            }
            // The lock makes the check and the insert atomic, so two threads asking for the same
            // new session name share one client instead of each creating one.
            lock (_object) {
                HttpClient httpClient = null;
                if (factory.ContainsKey(session)) {
                    httpClient = factory[session];
                    return httpClient;
                }
                CookieContainer cookies = new CookieContainer();

                httpClient = new HttpClient(new HttpClientHandler { CookieContainer = cookies, UseCookies = true });
                FalconFacade.Instance.logInfo("Add to list session:" + session + " httpClient=" + httpClient, logger);
                factory[session] = httpClient;
                return httpClient;
            }
        }

        /// <summary>
        /// Returns only the first line of the response body, or null when the body is empty or any
        /// exception occurs; the Accept header asks for JSON.
        /// </summary>
        public static String getConcept(String ctcOnlineUrl) {
            ctcOnlineUrl = isDebugUrl(ctcOnlineUrl);
            try {
                using (var httpClient = new HttpClient()) {
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    using (var response = httpClient.GetAsync(ctcOnlineUrl).Result) {
                        using (var content = response.Content) {
                            StreamReader reader = new StreamReader(content.ReadAsStreamAsync().Result, Encoding.UTF8);
                            while (!reader.EndOfStream) {
                                String line = reader.ReadLine();
                                FalconFacade.Instance.logDebug(ctcOnlineUrl + " response:" + line, logger);
                                return line;
                            }
                        }
                    }
                }

            } catch (Exception e) {
                FalconFacade.Instance.logError(e.Message + " url=" + ctcOnlineUrl, logger);
                return null;
            }

            return null;
        }

        public static async Task<string> authAsync(object userName, object passwd, string url, string session = null) {
            HttpClient httpClient = getOrCreateSession(session);
            // Builds the HTTP Basic credential "user:password" in ASCII and Base64-encodes it;
            // because it goes on the client's default headers, every later request on the same
            // session carries it.
            byte[] byteArray = Encoding.ASCII.GetBytes($"{userName}:{passwd}");
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
            HttpResponseMessage response = await httpClient.GetAsync(url);
            string html = await response.Content.ReadAsStringAsync();
            Console.WriteLine(html);
            return html;
        }

        /// <summary>
        /// Adds a default header to the session client, named "Cookie" unless another name is
        /// given, so it is sent with every later request on that session.
        /// </summary>
        public static void addCookie(string session, string name = "Cookie", string value = "") {
            HttpClient httpClient = getOrCreateSession(session);
            httpClient.DefaultRequestHeaders.Add(name, value);
        }

        /// <summary>
        /// Returns every line of the response body, each logged at trace level, or null if the
        /// request or the read throws.
        /// </summary>
        public static List<string> getURL(string ctcOnlineUrl, string session = null) {
            ctcOnlineUrl = isDebugUrl(ctcOnlineUrl);
            List<string> result = new List<string>();
            try {
                using (var response = getOrCreateSession(session).GetAsync(ctcOnlineUrl).Result) {
                    using (var content = response.Content) {
                        StreamReader reader = new StreamReader(content.ReadAsStreamAsync().Result, Encoding.UTF8);
                        FalconFacade.Instance.logDebug(ctcOnlineUrl, logger);

                        while (!reader.EndOfStream) {
                            String line = reader.ReadLine();
                            FalconFacade.Instance.logTrace(line, null);
                            result.Add(line);
                        }
                    }
                }
            } catch (Exception e) {
                FalconFacade.Instance.logError(e.Message + " url=" + ctcOnlineUrl, logger);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Returns the URL unchanged; every request method passes its URL through here first.
        /// </summary>
        public static string isDebugUrl(string ctcOnlineUrl) {
            return ctcOnlineUrl;
        }

        public static void CancelPendingRequests(string session) {
            getOrCreateSession(session).CancelPendingRequests();

        }

        /// <summary>
        /// Sends postDataP and returns the whole response body as one string; exceptions are not
        /// caught and reach the caller, and cancelToken is handed to PostAsync.
        /// </summary>
        public static String postUrl(string ctcOnlineUrl, string postDataP, int type, string session = null, CancellationToken cancelToken = default) {
            ctcOnlineUrl = isDebugUrl(ctcOnlineUrl);
            var contentLength = Encoding.UTF8.GetBytes(postDataP).Length;

            HttpClient httpClient = getOrCreateSession(session);
            // Type 1 selects form encoding, and any other value sends text/plain.
            string tipo = type switch {
                1 => "application/x-www-form-urlencoded",
                _ => "text/plain",
            };
            HttpContent content = new StringContent(postDataP);
            content.Headers.ContentType.MediaType = tipo;
            // The UTF-8 byte count is attached as a parameter of the Content-Type header, not as a
            // separate header; for "a=é" it is 4, one more than the 3 characters.
            content.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("Content-Length", contentLength.ToString()));

            using (var response = httpClient.PostAsync(ctcOnlineUrl, content, cancelToken).Result) {
                using (var responseContent = response.Content) {
                    // The request body is logged only at Debug level and only when it does not
                    // contain "PASSWORD"; "Passwd=" followed by word characters and a tab is
                    // removed from the logged copy.
                    if (logger.IsEnabled(LogLevel.Debug) && !postDataP.Contains("PASSWORD")) {
                        var toDebug = Regex.Replace(postDataP, "Passwd=\\w+\\t", "");
                        FalconFacade.Instance.logDebug(ctcOnlineUrl + " request:" + toDebug, logger);
                    }
                    StreamReader reader = new StreamReader(responseContent.ReadAsStreamAsync().Result, Encoding.UTF8);
                    var responseString = new StringBuilder();
                    int val;
                    // Reads one character at a time so that line breaks in the body are kept,
                    // unlike the line-based methods that split the body into list entries.
                    while ((val = reader.Read()) >= 0) {
                        responseString.Append((char)val);
                    }
                    string body = responseString.ToString();
                    FalconFacade.Instance.logDebug(" response:" + body, logger);
                    return body;
                }
            }
        }

        /// <summary>
        /// Posts with a new client and the default StringContent media type, text/plain, and
        /// returns the response body split into lines; exceptions reach the caller.
        /// </summary>
        public static List<String> postUrl2(string ctcOnlineUrl, String postDataP) {
            ctcOnlineUrl = isDebugUrl(ctcOnlineUrl);
            List<String> result = new List<string>();
            var contentLength = Encoding.UTF8.GetBytes(postDataP).Length;

            using (var httpClient = new HttpClient()) {
                HttpContent content = new StringContent(postDataP);
                content.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("Content-Length", contentLength.ToString()));

                using (var response = httpClient.PostAsync(ctcOnlineUrl, content).Result) {
                    using (var responseContent = response.Content) {
                        StreamReader reader = new StreamReader(responseContent.ReadAsStreamAsync().Result, Encoding.UTF8);
                        FalconFacade.Instance.logDebug(ctcOnlineUrl + " request:" + postDataP, logger);

                        while (!reader.EndOfStream) {
                            String line = reader.ReadLine();
                            FalconFacade.Instance.logDebug(" response:" + line, logger);
                            result.Add(line);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The request parameter is the media type of the body and defaults to application/json
        /// when null; the response comes back as a list of lines, and exceptions reach the caller.
        /// </summary>
        public static List<string> executePostRest(string urlP, string data, string request) {
            urlP = isDebugUrl(urlP);
            List<String> result = new List<string>();
            if (request == null) {
                request = "application/json";
            }
            using (var httpClient = new HttpClient()) {

                HttpContent content = new StringContent(data);
                content.Headers.ContentType.MediaType = request;
                using (var result2 = httpClient.PostAsync(urlP, content).Result) {
                    using (var content2 = result2.Content) {
                        FalconFacade.Instance.logDebug(urlP + " request:" + data, logger);
                        StreamReader reader = new StreamReader(content2.ReadAsStreamAsync().Result, Encoding.UTF8);
                        while (!reader.EndOfStream) {
                            String response = reader.ReadLine();
                            FalconFacade.Instance.logDebug(" response:" + response, logger);
                            result.Add(response);
                        }
                    }
                }
            }
            return result;
        }
    }
}
