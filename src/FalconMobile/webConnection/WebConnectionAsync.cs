/*
 * Asynchronous counterpart to the blocking client, covering voice sessions, enroll and verify,
 * training checks, server lookup, employee and attendance registration, and a set of logging
 * helpers. Each request method builds a new RestClient and POST request and awaits executeAsync,
 * which returns parsed JSON or null on any failure, so callers test for null rather than catch.
 * The log methods write to a local NLog logger. While the base class's remote logging window is
 * open, they also post the text to a log endpoint on the current CLOUDTIME host. Session ids from
 * startSessionAsync feed the other voice calls.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace FalconMobile.webConnection
{
	public class WebConnectionAsync : WebConnectionBase
	{
		public async Task<JObject> isTrainedAsync(string session, string speaker)
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("is-trained", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddParameter("session", session);
			request.AddParameter("speaker", speaker);
			return await executeAsync(client, request, "isTrainedAsync");
		}

		private static Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Writes at debug level to the given logger, falling back to this class's logger, then
		/// forwards the text to logWeb; the same pattern repeats at trace, error and info levels
		/// below.
		/// </summary>
		public async Task log(string logText, Logger loggerParam = null)
		{
			if (loggerParam != null)
			{
				loggerParam.Debug(logText);
			}
			else
			{
				logger.Debug(logText);
			}
			// ConfigureAwait(false) lets the remote post resume on a pool thread instead of
			// returning to the caller's context, such as the UI thread.
			await logWeb(logText, "DEBUG").ConfigureAwait(continueOnCapturedContext: false);
		}

		public async Task logTrace(string logText, Logger loggerParam = null)
		{
			if (loggerParam != null)
			{
				loggerParam.Trace(logText);
			}
			else
			{
				logger.Trace(logText);
			}
			await logWeb(logText, "TRACE").ConfigureAwait(continueOnCapturedContext: false);
		}

		public async Task logError(string logText, Logger loggerParam = null)
		{
			if (loggerParam != null)
			{
				loggerParam.Error(logText);
			}
			else
			{
				logger.Error(logText);
			}
			await logWeb(logText, "ERROR").ConfigureAwait(continueOnCapturedContext: false);
		}

		public async Task logInfo(string logText, Logger loggerParam = null)
		{
			if (loggerParam != null)
			{
				loggerParam.Info(logText);
			}
			else
			{
				logger.Info(logText);
			}
			await logWeb(logText, "INFO").ConfigureAwait(continueOnCapturedContext: false);
		}

		private async Task logWeb(string logText, string level = "")
		{
			// Outside the logging window nothing is sent over the network.
			if (isLogActive())
			{
				// The host is read from CLOUDTIME at each call, so it follows any address set by
				// setServer.
				IRestClient client = new RestClient(isDebugUrl(CLOUDTIME + "/login/phone_log.php"));
				RestRequest request = new RestRequest("", Method.POST);
				request.AddHeader("Accept", "*/*");
				request.AddHeader("content-type", "application/x-www-form-urlencoded");
				request.AddParameter("text", logText);
				request.AddParameter("level", level);
				// The bool from saveLogAsync is discarded here; a failed post shows up in the
				// local debug log that saveLogAsync writes.
				await saveLogAsync(client, request, "").ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		/// <summary>
		/// Uploads an already compressed log archive as the multipart field ziplog, whether or not
		/// the logging window is open. Returns true only when the server replies with status OK.
		/// </summary>
		public async Task<bool> logZipWeb(byte[] compressedBytes, string filename)
		{
			IRestClient client = new RestClient(isDebugUrl(CLOUDTIME + "/login/phone_log_zip.php"));
			RestRequest request = new RestRequest("", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddFile("ziplog", compressedBytes, filename, "application/x-zip-compressed");
			return await saveLogAsync(client, request, "").ConfigureAwait(continueOnCapturedContext: false);
		}

		public async Task<JObject> searchServerAsync(string ip_add, string cell_phone)
		{
			string structUrl = CLOUDTIME;
			if (!string.IsNullOrEmpty(ip_add))
			{
				structUrl = "https://" + ip_add;
			}
			IRestClient client = new RestClient(structUrl);
			RestRequest request = new RestRequest(isDebugUrl(urlSearchServer), Method.POST);
			request.RequestFormat = DataFormat.None;
			request.AddParameter("cell_phone", cell_phone);
			logger.Debug("Entro a Buscar Servidor ");
			return await executeAsync(client, request, "searchServerAsync");
		}

		public async Task<JObject> vpTrainedCT(string deviceUserId, string code, string config, string enterpriseId)
		{
			// The fixed option, view, format and task fields select the server-side action that
			// records a trained voiceprint for the user.
			IRestClient client = new RestClient(isDebugUrl(urlCloudtimeWeb));
			RestRequest request = new RestRequest(urlVPTrained, Method.POST);
			request.RequestFormat = DataFormat.None;
			request.AddParameter("option", "com_ctc");
			request.AddParameter("view", "actions");
			request.AddParameter("format", "raw");
			request.AddParameter("task", "voiceprintTrained");
			request.AddParameter("device_user_id", deviceUserId);
			request.AddParameter("code", code);
			request.AddParameter("configuration", config);
			request.AddParameter("enterprise_code", enterpriseId);
			logger.Debug("Entro a Registrar Huella en CT ");
			return await executeAsync(client, request, "vpTrainedCT");
		}

		/// <summary>
		/// Unlike the blocking enroll, a failed request or a non-OK reply here yields null instead
		/// of an exception.
		/// </summary>
		public async Task<JObject> enrollAsync(string path, string session, string speaker)
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("enroll-mf", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddParameter("session", session);
			request.AddParameter("speaker", speaker);
			request.AddParameter("channel", "mobil");
			request.AddFile("file", path, "audio/wav");
			return await executeAsync(client, request, "enrollAsync");
		}

		public async Task<JObject> verifyAsync(string path, string session, string speaker)
		{
			logger.Debug("verifyAsync session = " + session);
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("verify-mf", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddParameter("session", session);
			request.AddParameter("speaker", speaker);
			request.AddParameter("channel", "mobil");
			request.AddFile("file", path, "audio/wav");
			return await executeAsync(client, request, "verifyAsync");
		}

		public async Task<string> startSessionAsync(string config, string enterpriseId)
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("start-session", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddParameter("configuration", config);
			request.AddParameter("enterpriseId", enterpriseId);
			JObject obj = await executeAsync(client, request, "startSessionAsync");
			// Returns null when the request failed or the reply has no session field, so callers
			// check before using the id.
			if (obj != null && obj["session"] != null)
			{
				logger.Debug("session=" + obj["session"]?.ToString());
				return obj["session"].ToString();
			}
			return null;
		}

		public async Task<string> newstartSessionAsync()
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("start-session", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			// Same as startSessionAsync, but with a fixed configuration and enterprise value
			// instead of caller arguments.
			request.AddParameter("configuration", "es_m_m_");
			request.AddParameter("enterpriseId", "ENTERPRISE_ID");
			JObject obj = await executeAsync(client, request, "newstartSessionAsync");
			if (obj != null && obj["session"] != null)
			{
				logger.Debug("session=" + obj["session"]?.ToString());
				return obj["session"].ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns the parsed reply, unlike the blocking endSession, which discards it.
		/// </summary>
		public async Task<JObject> endSessionAsync(string session)
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("end-session", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddParameter("session", session);
			return await executeAsync(client, request, "endSessionAsync");
		}

		public async Task<JObject> registerEmployAsync(string cell_phone)
		{
			IRestClient client = new RestClient(isDebugUrl(urlCloudtime + "/register"));
			RestRequest request = new RestRequest(Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.RequestFormat = DataFormat.None;
			// This timeout is set before executeAsync, which assigns its own timeout to every
			// request it sends.
			request.Timeout = 5000;
			request.AddParameter("phone_number", cell_phone);
			logger.Debug("Entro a registrar empleado " + cell_phone);
			return await executeAsync(client, request, "registerEmployAsync");
		}

		public async Task<JObject> registerCodeAsync(string cell_phone, string code, string deviceSerialNumber, int device_model)
		{
			IRestClient client = new RestClient(isDebugUrl(urlCloudtime + "/registerCode"));
			RestRequest request = new RestRequest(Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.RequestFormat = DataFormat.None;
			request.AddParameter("phone_number", cell_phone);
			request.AddParameter("code", code);
			request.AddParameter("deviceSerialNumber", deviceSerialNumber);
			request.AddParameter("device_model", device_model);
			return await executeAsync(client, request, "registerCodeAsync");
		}

		/// <summary>
		/// Unlike the blocking attRecord, the timestamp comes from the caller as text, so a record
		/// captured earlier can be sent later with its original time. live and photo default to 0
		/// and an empty string.
		/// </summary>
		public async Task<JObject> attRecordAsync(string deviceUserId, string code, string dateTime, string gpsPos, int verifyMode, string deviceSerialNumber, int live = 0, string photo = "")
		{
			IRestClient client = new RestClient(isDebugUrl(urlCloudtime + "/attRecord"));
			RestRequest request = new RestRequest(Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.RequestFormat = DataFormat.None;
			request.AddParameter("deviceUserId", deviceUserId);
			// The code value is masked as *** in the summary that executeAsync logs.
			request.AddParameter("code", code);
			request.AddParameter("datetime", dateTime);
			request.AddParameter("gpsPos", gpsPos);
			request.AddParameter("verify", verifyMode);
			request.AddParameter("live", live);
			request.AddParameter("photo", photo);
			request.AddParameter("deviceSerialNumber", deviceSerialNumber);
			return await executeAsync(client, request, "attRecordAsync");
		}

		public async Task<JObject> newVerifyAsync(string path, string session, string speaker)
		{
			logger.Debug("newVerifyAsync session = " + session);
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("verify-mf", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddParameter("session", session);
			request.AddParameter("speaker", speaker);
			request.AddParameter("channel", "mobil");
			request.AddFile("file", path, "audio/wav");
			logger.Debug("newVerifyAsync Antes del try ");
			// Same request as verifyAsync; only the log labels differ.
			return await executeAsync(client, request, "newVerifyAsync");
		}
	}
}
