/*
 * Blocking HTTP client for two backends. Under urlKoala it handles speaker sessions, WAV
 * enrollment and verification, training checks and disenrollment; under urlCloudtime it handles
 * employee registration, code confirmation and attendance records. Every call builds a fresh
 * RestClient and a form-encoded POST, blocks until the reply arrives, and returns the parsed JSON.
 * Most calls go through executeRC, which returns null for an empty body; enroll and startSession
 * parse the body themselves. The id returned by startSession is the session value the other voice
 * calls send, and endSession is given it at the end.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using RestSharp;
using System;

namespace FalconMobile.webConnection
{
	public class WebConnection : WebConnectionBase
	{

		private static Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The resource name is appended to urlKoala, so the request goes to that base URL followed
		/// by /is-trained.
		/// </summary>
		public JObject isTrained(string session, string speaker)
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("is-trained", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddParameter("session", session);
			request.AddParameter("speaker", speaker);
			return executeRC(client, request, "isTrained");
		}

		public JObject disenroll(String session, String speaker)
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("disenroll", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddParameter("session", session);
			request.AddParameter("speaker", speaker);
			// An empty label is passed, so this call's debug line begins with " response =".
			return executeRC(client, request, "");
		}

		public JObject enroll(String path, String session, String speaker)
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("enroll-mf", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddParameter("session", session);
			request.AddParameter("speaker", speaker);
			request.AddParameter("channel", "mobil");
			// The WAV file is read from the local path and uploaded as the form field named file.
			request.AddFile("file", path, "audio/wav");
			IRestResponse response = client.Execute(request);
			String content = response.Content;
			// The body is parsed directly, so an empty or non-JSON reply makes JObject.Parse throw
			// instead of returning null.
			return JObject.Parse(content);
		}
		public JObject verify(String path, String session, String speaker)
		{
			logger.Debug("entro a verify, path = " + path);
			logger.Debug("Verify session = " + session);
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("verify-mf", Method.POST);
			// The 5000 ms timeout stays in force because executeRC does not change it.
			request.Timeout = 5000;
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddParameter("session", session);
			request.AddParameter("speaker", speaker);
			request.AddParameter("channel", "mobil");
			request.AddFile("file", path, "audio/wav");
			return executeRC(client, request, "verify");
		}

		public String startSession(String config, String enterpriseId)
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("start-session", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddParameter("configuration", config);
			request.AddParameter("enterpriseId", enterpriseId);
			IRestResponse response = client.Execute(request);
			String content = response.Content;
			logger.Debug(client.BaseUrl?.ToString() + " start session = " + content);
			// Returns only the session field of the reply as text; callers pass it to the other
			// voice calls.
			return JObject.Parse(content)["session"].ToString();
		}

		public void endSession(String session)
		{
			IRestClient client = new RestClient(urlKoala);
			RestRequest request = new RestRequest("end-session", Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.AddParameter("session", session);
			executeRC(client, request, "endSession");
		}

		public JObject registerEmploy(String cell_phone)
		{
			// Attendance calls put the full endpoint in the client URL and use a request with no
			// resource path.
			IRestClient client = new RestClient(isDebugUrl(urlCloudtime + "/register"));
			RestRequest request = new RestRequest(Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.RequestFormat = DataFormat.None;
			request.AddParameter("phone_number", cell_phone);
			return executeRC(client, request, "registerEmploy");
		}

		public JObject registerCode(String cell_phone, String code, String deviceSerialNumber, int device_model)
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
			return executeRC(client, request, "registerCode");
		}
		public JObject attRecord(String deviceUserId, String code, String gpsPos, int verifyMode, String deviceSerialNumber)
		{
			IRestClient client = new RestClient(isDebugUrl(urlCloudtime + "/attRecord"));
			RestRequest request = new RestRequest(Method.POST);
			request.AddHeader("Accept", "*/*");
			request.AddHeader("content-type", "application/x-www-form-urlencoded");
			request.RequestFormat = DataFormat.None;
			request.AddParameter("deviceUserId", deviceUserId);
			request.AddParameter("code", code);
			// The record is stamped with the device's local clock at send time, as zero-padded
			// year-month-day hour:minute:second on a 24-hour clock.
			request.AddParameter("datetime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			request.AddParameter("gpsPos", gpsPos);
			request.AddParameter("verify", verifyMode);
			request.AddParameter("deviceSerialNumber", deviceSerialNumber);
			return executeRC(client, request, "attRecord");
		}
	}
}
