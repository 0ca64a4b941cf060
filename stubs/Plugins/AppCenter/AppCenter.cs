// Stand-in for the App Center SDK (Microsoft.AppCenter: analytics, crashes, distribute), a cloud
// service that can't be had here: events, errors and log lines go to the app's log. Once
// AppCenter.Start has started Crashes, an exception that escapes the app's code (on the UI thread,
// where the Android host reports it, or on any other thread) is recorded as the session's crash
// report, its stack trace as text in a file of the app's files folder; the next start of the app
// reports it, once. Distribute never has a release available.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using StandIn;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose, Debug, Info, Warn, Error, Assert, None
    }

    public static class AppCenter
    {
        internal static readonly NLog.Logger Logger = NLog.LogManager.GetLogger("AppCenter");

        public static LogLevel LogLevel { get; set; } = LogLevel.Warn;

        public static void Start(string appSecret, params Type[] services)
        {
            Logger.Info("Start services=" + string.Join(",", services.Select(s => s.Name)));
            if (services.Contains(typeof(Crashes.Crashes)))
            {
                Crashes.Crashes.Start();
            }
        }
    }

    public static class AppCenterLog
    {
        public static void Debug(string tag, string message)
        {
            AppCenter.Logger.Debug(tag + " " + message);
        }

        public static void Info(string tag, string message)
        {
            AppCenter.Logger.Info(tag + " " + message);
        }

        public static void Error(string tag, string message)
        {
            AppCenter.Logger.Error(tag + " " + message);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var text = properties == null ? "" : " " + string.Join(",", properties.Select(p => p.Key + "=" + p.Value));
            AppCenter.Logger.Info("Event " + name + text);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class AndroidErrorDetails
    {
        public string StackTrace { get; set; }
    }

    public class ErrorReport
    {
        public AndroidErrorDetails AndroidDetails { get; set; }
        public string StackTrace { get; set; }
    }

    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }
        public byte[] Data { get; private set; }

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string fileName, string contentType)
        {
            return new ErrorAttachmentLog { FileName = fileName, Data = data };
        }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { FileName = fileName, Data = System.Text.Encoding.UTF8.GetBytes(text) };
        }
    }

    public static class Crashes
    {
        /// <summary>The app (its Application) whose session records crashes, since Crashes started in it.</summary>
        private static Android.App.Application session;
        private static ErrorReport lastSession;

        static Crashes()
        {
            Host.Crashed += Record;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Record(e.ExceptionObject as Exception);
        }

        public static Func<ErrorReport, IEnumerable<ErrorAttachmentLog>> GetErrorAttachments { get; set; }
        public static Func<ErrorReport, bool> ShouldProcessErrorReport { get; set; }

        private static string ReportFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "appcenter-crash.txt");

        /// <summary>Takes the report that the last session of this app left, once for each start of the app.</summary>
        internal static void Start()
        {
            if (session == Host.App)
            {
                return;
            }
            session = Host.App;
            lastSession = File.Exists(ReportFile) ? new ErrorReport { StackTrace = File.ReadAllText(ReportFile) } : null;
            File.Delete(ReportFile);
        }

        /// <summary>The session's first crash is its report.</summary>
        private static void Record(Exception exception)
        {
            if (exception != null && session != null && session == Host.App && !File.Exists(ReportFile))
            {
                File.WriteAllText(ReportFile, exception.ToString());
                AppCenter.Logger.Error(exception, "Crash recorded");
            }
        }

        public static Task<bool> HasCrashedInLastSessionAsync()
        {
            return Task.FromResult(lastSession != null);
        }

        public static Task<ErrorReport> GetLastSessionCrashReportAsync()
        {
            return Task.FromResult(lastSession);
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var names = attachments == null ? "" : " attachments=" + string.Join(",", attachments.Select(a => a.FileName + "(" + a.Data.Length + ")"));
            AppCenter.Logger.Error(exception, "TrackError" + names);
        }
    }
}

namespace Microsoft.AppCenter.Distribute
{
    public enum UpdateAction
    {
        Update, Postpone
    }

    public class ReleaseDetails
    {
        public int Id { get; set; }
        public string Version { get; set; }
        public string ShortVersion { get; set; }
        public string ReleaseNotes { get; set; }
        public Uri ReleaseNotesUrl { get; set; }
        public bool MandatoryUpdate { get; set; }
    }

    public delegate bool ReleaseAvailableCallback(ReleaseDetails releaseDetails);

    public static class Distribute
    {
        public static ReleaseAvailableCallback ReleaseAvailable { get; set; }

        /// <summary>No release is ever available here, so ReleaseAvailable is never called.</summary>
        public static void CheckForUpdate()
        {
            AppCenter.Logger.Info("CheckForUpdate: no release available");
        }

        public static void NotifyUpdateAction(UpdateAction action)
        {
            AppCenter.Logger.Info("NotifyUpdateAction " + action);
        }
    }
}
