/*
 * Contract for sending a bug report, reporting completion and optional progress through callbacks.
 */
namespace SRDebugger.Services
{
    public interface IBugReportService
    {
        void SendBugReport(BugReport report, BugReportCompleteCallback completeHandler,
            BugReportProgressCallback progressCallback = null);
    }
}
