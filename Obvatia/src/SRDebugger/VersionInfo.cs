/*
 * Holds one compile-time constant string giving the version.
 */
namespace SRDebugger
{
    public static class VersionInfo
    {
        public const string Version = "1.4.0";
    }
}
