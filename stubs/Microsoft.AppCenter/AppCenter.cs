// Stand-in for Microsoft.AppCenter (+ .Crashes, .Analytics): the analytics and crash service. Nothing is sent or
// recorded here; every call completes (no crash in the last session, one install id per run).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Info
    }

    public static class AppCenter
    {
        private static readonly Guid _installId = Guid.NewGuid();

        public static LogLevel LogLevel { get; set; }

        public static void Start(string appSecret, params Type[] services)
        {
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            return Task.CompletedTask;
        }

        public static void SetUserId(string userId)
        {
        }

        public static Task<Guid?> GetInstallIdAsync()
        {
            return Task.FromResult<Guid?>(_installId);
        }
    }

    public static class AppCenterLog
    {
        public static void Info(string tag, string message, Exception exception = null)
        {
        }

        public static void Debug(string tag, string message, Exception exception = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation
    {
        AlwaysSend
    }

    public class ErrorReport
    {
        public Exception Exception { get; }
    }

    public class ErrorAttachmentLog
    {
    }

    public static class Crashes
    {
        /// <summary>
        /// Nothing in this stub ever invokes this callback; App Center Crashes calls it for each
        /// pending crash report to decide whether to send it.
        /// </summary>
        public static Func<ErrorReport, bool> ShouldProcessErrorReport { get; set; }

        public static void NotifyUserConfirmation(UserConfirmation userConfirmation)
        {
        }

        public static Task<bool> HasCrashedInLastSessionAsync()
        {
            return Task.FromResult(false);
        }

        public static Task<ErrorReport> GetLastSessionCrashReportAsync()
        {
            return Task.FromResult<ErrorReport>(null);
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
        }
    }
}
