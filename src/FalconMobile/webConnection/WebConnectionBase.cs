/*
 * Holds the shared server addresses and the request helpers used by both the blocking and the
 * asynchronous clients. The static CLOUDTIME host seeds the instance URL fields at construction,
 * and setServer later rewrites them for a chosen server. executeRC and executeAsync turn a
 * response into a JObject or null, and saveLogAsync reports success as a bool. isLogActive gates
 * remote logging on a time window that starts when StartTime is set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace FalconMobile.webConnection
{
	public class WebConnectionBase
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();

		public static string CLOUDTIME = "https://attendance-cloud.example";

		/// <summary>
		/// Start of the remote logging window; null means remote logging is off.
		/// </summary>
		public static Nullable<DateTime> StartTime = null;

		private static long millisForDebug = (1000 * 5 * 60); //5 minutos

		public string getUrlWeb()
		{
			return urlCloudtimeWeb;
		}

		public static bool isLogActive()
		{
			// Example: a start four minutes ago gives true. A start six minutes ago exceeds 300000
			// ms, clears StartTime and returns false, so logging stays off until StartTime is set
			// again.
			if (StartTime != null)
			{
				if (DateTime.Now.Subtract(StartTime.Value).TotalMilliseconds > millisForDebug)
				{
					StartTime = null;
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// These fields copy CLOUDTIME when the object is created; a later change to CLOUDTIME does
		/// not alter them by itself, but setServer rebuilds them.
		/// </summary>
		protected string urlKoala = CLOUDTIME + "/kivoxWeb/rest/authentication";
		protected string urlSearchServer = "/login/whichserver.php";
		protected string urlVPTrained = "/index.php";
		protected string urlCloudtime = CLOUDTIME + "/iclock/att";
		protected string urlCloudtimeWeb = CLOUDTIME;

		protected static JObject executeRC(IRestClient client, RestRequest request, string method)
		{
			IRestResponse response = client.Execute(request);
			string content = response.Content;
			logger.Debug(method + " response = " + content);
			// An empty body returns null; a non-empty body that is not JSON makes JObject.Parse
			// throw to the caller.
			if (content.Equals(""))
			{
				return null;
			}

			return JObject.Parse(content);
		}

		public void setServer(string ip_addr, string server)
		{
			// srv5 and srv8 keep the current CLOUDTIME host and ignore ip_addr; for example, srv5
			// gives a urlCloudtime of CLOUDTIME/jboss_srv5/iclock/att.
			if (server == "srv5" || server == "srv8")
			{
				urlKoala = CLOUDTIME + "/kivox_" + server + "/kivoxWeb/rest/authentication";
				urlCloudtime = CLOUDTIME + "/jboss_" + server + "/iclock/att";
				urlCloudtimeWeb = CLOUDTIME + "/site_" + server;
				return;
			}
			if (!string.IsNullOrEmpty(ip_addr))
			{
				// This overwrites the static host, so later logWeb, logZipWeb and
				// searchServerAsync calls from every instance use it.
				CLOUDTIME = "https://" + ip_addr;
			}
			urlKoala = CLOUDTIME + "/kivox_" + server + "/kivoxWeb/rest/authentication";
			urlCloudtime = CLOUDTIME + "/site_" + server + "_ph/iclock/att";
			urlCloudtimeWeb = CLOUDTIME + "/site_" + server + "_ph";
		}

		public static string isDebugUrl(string ctcOnlineUrl)
		{

			return ctcOnlineUrl;
		}


		protected async Task<JObject> executeAsync(IRestClient client, RestRequest request, string method)
		{
			try
			{
				// This timeout is assigned to every request sent here, replacing any value set
				// earlier.
				request.Timeout = 500000;
				logger.Debug(method + " antes de respuesta");
				IRestResponse response = await client.ExecuteTaskAsync(request);
				string statusCode = response.StatusCode.ToString();
				string responseStatus = response.ResponseStatus.ToString();

				string time = DateTime.Now.ToString("yyyy-M-d HH:mm:ss");
				string logFile = "[" + time + "] Method: " + method + " Parameters: ";

				foreach (Parameter parameter in request.Parameters)
				{
					string value = parameter.Name == "code" ? "***" : parameter.Value?.ToString();
					logFile += parameter.Name + ":" + value + " ";
				}
				logFile += " StatusCode:" + statusCode;
				logFile += " Response:" + response.Content;
				logFile += " urlTotal=" + client.BaseUrl?.ToString() + request.Resource + " respSta=" + responseStatus;
				// Any status other than 200 OK counts as failure; for example, a 201 reply has
				// StatusCode Created and returns null.
				if (statusCode != "OK")
				{
					logFile += " Result: NOT_OK ";

					FalconFacade.Instance.log(logFile);
					return null;
				}
				else if (response.ResponseStatus.ToString() == "Error")
				{
					logFile += " Result: NOT_OK ";
					logFile += " ErrorMsg: " + response.ErrorMessage;
					logFile += " ErrorException: " + response.ErrorException?.ToString();

					FalconFacade.Instance.log(logFile);
					return null;
				}
				else
				{
					string content = response.Content;
					logFile += " Result: OK ";
					FalconFacade.Instance.log(logFile);
					return JObject.Parse(content);
				}
			}
			catch (Exception ex)
			{
				// Any exception, including a body that JObject.Parse cannot read, is logged and
				// turned into null.
				logger.Debug(ex.StackTrace);
				return null;
			}
		}

		protected async Task<bool> saveLogAsync(IRestClient client, RestRequest request, string method)
		{
			try
			{
				request.Timeout = 500000;
				IRestResponse response = await client.ExecuteTaskAsync(request);
				logger.Debug(method + " response to string = " + response.ResponseStatus.ToString());
				string statusCode = response.StatusCode.ToString();
				string responseStatus = response.ResponseStatus.ToString();

				if (statusCode != "OK")
				{
					logger.Debug(method + " urlTotal = " + client.BaseUrl?.ToString() + " respSta=" + responseStatus + " statusCode=" + statusCode);
					logger.Debug(method + " start response = " + response.Content);
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				logger.Debug(ex.StackTrace);
			}
			return false;
		}
	}
}
