/*
 * Five tab identifiers, numbered 0 to 4, SystemInformation first, BugReporter last.
 */
namespace SRDebugger
{
    public enum DefaultTabs
    {
        SystemInformation = 0,
        Options = 1,
        Console = 2,
        Profiler = 3,
        BugReporter = 4
    }
}
