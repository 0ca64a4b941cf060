/*
 * Wraps App Center analytics, crash reporting and in-app update distribution behind
 * ICloudLogService. Initialize stores an optional dialog callback, hooks the release handler,
 * starts App Center and attaches zipped logs to crash reports. When a release is found,
 * OnReleaseAvailable shows the caller's dialog and passes the user's choice back to Distribute.
 * ManageCrashAsync keeps a deduplicated list of first stack-trace lines from earlier crashes in a
 * config entry named Exceptions. Text logs go to the App Center log, tagged with the NLog logger's
 * name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;

namespace FalconAndroid
{
    public class CloudLogService : ICloudLogService
    {
        /// <summary>
        /// Stays null when Initialize gets no callback; OnReleaseAvailable then returns false at
        /// once.
        /// </summary>
        ReleaseAvailableCallbackFalcon.DisplayAlert ReleaseCallback;

        public void Initialize(string secretKey, ReleaseAvailableCallbackFalcon.DisplayAlert releaseCallback = null)
        {
            ReleaseCallback = releaseCallback;

            // Assigned before AppCenter.Start so the handler is already in place when Distribute
            // starts.
            Distribute.ReleaseAvailable = OnReleaseAvailable;
            
            AppCenter.Start(secretKey,
                   typeof(Analytics), typeof(Crashes), typeof(Distribute));
            AppCenter.LogLevel = LogLevel.None;
            // Runs for each crash report being sent: it attaches the zipped logs as logs.zip, and
            // if zipping throws, it attaches a text placeholder under the same name so the report
            // still carries an attachment.
            Crashes.GetErrorAttachments = (report) =>
            {
                try
                {
                    byte[] zipByteArray = FalconFacade.compressLogs(true);
                    var attachment1 = ErrorAttachmentLog.AttachmentWithBinary(zipByteArray, "logs.zip", "application/x-zip-compressed");
                    return new[]
                    {
                        attachment1 
                    };
                }
                catch
                {
                    var attachment1 = ErrorAttachmentLog.AttachmentWithText("Not Attachment", "logs.zip");
                    return new[] { attachment1 };
                }
            };
            // Every report is processed; none is filtered out.
            Crashes.ShouldProcessErrorReport = (report) =>
            {
                return true;
            };

        }

        /// <summary>
        /// Logs the release details, then builds a title from the short version and calls the
        /// stored callback, with a single button for mandatory updates or two buttons for optional
        /// ones.
        /// </summary>
        private bool OnReleaseAvailable(ReleaseDetails releaseDetails)
        {
            FalconFacade.Instance.log($"OnReleaseAvailable id={releaseDetails.Id.ToString()} version={releaseDetails.Version} releaseNotesUrl={releaseDetails.ReleaseNotesUrl?.ToString()}");

            if (ReleaseCallback is null)
            {
                return false;
            }
            var shortVersion = releaseDetails.ShortVersion;
            var releaseNotes = releaseDetails.ReleaseNotes;
            var title = "Version " + shortVersion + " available!";
            Task customDialog;

            // A mandatory update offers no postpone button, so the callback's last argument stays
            // null.
            if (releaseDetails.MandatoryUpdate)
            {
                customDialog = ReleaseCallback(
                    title,
                    releaseNotes,
                    "Download and Install"
                   );
            }
            else
            {
                customDialog = ReleaseCallback(
                    title,
                    releaseNotes,
                    "Download and Install",
                    "Maybe tomorrow..."
                    
                );

            }
            

            // Runs when the dialog task completes. For a mandatory update the result is not read
            // and Update is always sent. Otherwise the task is cast to Task<bool>: true sends
            // Update and false sends Postpone. For optional updates the callback must therefore
            // return a Task<bool>, or the cast throws inside the continuation.
            customDialog.ContinueWith(task =>
            {
                
                if (releaseDetails.MandatoryUpdate || ((Task<bool>)task).Result)
                {
                    Distribute.NotifyUpdateAction(UpdateAction.Update);
                }
                else
                {
                    Distribute.NotifyUpdateAction(UpdateAction.Postpone);
                }
            });

            // Return true if you are using your own dialog, false otherwise.
            return true;
        }

        /// <summary>
        /// Returns only the first line of the trace, preferring the Android trace over the generic
        /// one. It returns an empty string when the report is null or has no trace. For example,
        /// "Boom\n at A.B" gives "Boom".
        /// </summary>
        public string getStackTrace(ErrorReport crashReport)
        {
            if (crashReport != null && crashReport.AndroidDetails != null && crashReport.AndroidDetails.StackTrace != null)
            {
                return crashReport.AndroidDetails.StackTrace.Split("\n")[0];


            }
            else if (crashReport != null && crashReport.StackTrace != null)
            {
                return crashReport.StackTrace.Split("\n")[0];
            }
            return "";
        }

        /// <summary>
        /// Acts only when App Center reports a crash in the previous session, otherwise it returns
        /// an empty string. On a crash it returns the whole accumulated Exceptions value, not just
        /// the latest trace.
        /// </summary>
        public async Task<string> ManageCrashAsync()
        {
            if (await Crashes.HasCrashedInLastSessionAsync())
            {
                ErrorReport lastCrashReport = await Crashes.GetLastSessionCrashReportAsync();
                if (lastCrashReport != null)
                {
                    string actualStackTrace = getStackTrace(lastCrashReport);
                    var exceptionsConfig = Model.MainDbModel.databaseManager.GetConfigParameter("Exceptions");
                    // First recorded crash: the Exceptions entry is created holding just this
                    // trace.
                    if (exceptionsConfig == null)
                    {
                        exceptionsConfig = new Model.Config();
                        exceptionsConfig.name_parameter = "Exceptions";
                        exceptionsConfig.value_parameter = actualStackTrace;
                        Model.MainDbModel.databaseManager.SaveConfig(exceptionsConfig);

                    }
                    else
                    {
                        // Appends a trace with a leading space only if the value does not already
                        // contain it. An empty trace always counts as contained. The 5000 limit is
                        // checked before appending, so one append can pass it: 4990 characters
                        // plus a 30-character trace gives 5021, and after that nothing more is
                        // added.
                        if (!exceptionsConfig.value_parameter.Contains(actualStackTrace) && exceptionsConfig.value_parameter.Length < 5000)
                        {
                            exceptionsConfig.value_parameter += $" {actualStackTrace}";
                            Model.MainDbModel.databaseManager.UpdateConfig(exceptionsConfig);
                        }
                    }
                    FalconFacade.Instance.log($"ManageCrashAsync={exceptionsConfig.value_parameter}");
                    return exceptionsConfig.value_parameter;
                }

            }
            return "";
        }

        public void LogEvent(string name, Dictionary<string, string> properties = null)
        {
            Analytics.TrackEvent(name, properties);
        }

        /// <summary>
        /// The logs are zipped even when attachLogs is false, and deleteLogs goes straight to
        /// compressLogs. Without attachments, TrackError receives null.
        /// </summary>
        public void LogError(Exception ex, Dictionary<string, string> properties = null, bool attachLogs = true, bool deleteLogs = true)
        {
            byte[] zipByteArray = FalconFacade.compressLogs(deleteLogs);
            ErrorAttachmentLog[] logs = null;
            if (attachLogs)
            {
                logs = new[]
                {
                   ErrorAttachmentLog.AttachmentWithBinary(zipByteArray, "logs.zip", "application/x-zip-compressed")
                };
            }
            Crashes.TrackError(ex, properties, logs);
        }

        public void CheckForUpdate()
        {
            Distribute.CheckForUpdate();
        }

        public void Log(string logText, NLog.Logger loggerParam = null)
        {
            // A null loggerParam leaves the tag empty. LogError and LogInfo below follow the same
            // rule.
            String logger = "";
            if (loggerParam != null)
            {
                logger = loggerParam.Name;
            }
            AppCenterLog.Debug(logger, logText);
        }
        public void LogError(string logText, NLog.Logger loggerParam = null)
        {
            String logger = "";
            if (loggerParam != null)
            {
                logger = loggerParam.Name;
            }
            AppCenterLog.Error(logger, logText);
        }
        public void LogInfo(string logText, NLog.Logger loggerParam = null)
        {
            String logger = "";
            if (loggerParam != null)
            {
                logger = loggerParam.Name;
            }
            AppCenterLog.Info(logger, logText);
        }

    }
}
