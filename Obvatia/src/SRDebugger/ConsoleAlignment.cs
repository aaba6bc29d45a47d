/*
 * Two console alignments, Top at 0 and Bottom at 1.
 */
namespace SRDebugger
{
    public enum ConsoleAlignment
    {
        Top = 0,
        Bottom = 1
    }
}
