/*
 * Declares the cloud logging contract: initialisation with a key and a release dialog callback,
 * error and event tracking, recall of past crashes, update checks, and tagged text logs.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FalconAndroid
{
    public interface ICloudLogService
    {
        void Initialize(string secretKey, ReleaseAvailableCallbackFalcon.DisplayAlert OnReleaseAvailable);
        void LogError(System.Exception ex, Dictionary<string, string> properties = null, bool attachLogs = true, bool deleteLogs = true);

        void LogEvent(string name, Dictionary<string, string> properties = null);

        Task<String> ManageCrashAsync();

        void CheckForUpdate();

        /// <summary>
        /// Unlike CloudLogService, these three declare no default for loggerParam, so callers going
        /// through the interface must pass a logger or null.
        /// </summary>
        void Log(string logText, Logger loggerParam);
        void LogError(string logText, Logger loggerParam);
        void LogInfo(string logText, Logger loggerParam);


    }
}
