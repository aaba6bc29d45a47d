/*
 * Four corner alignments, numbered 0 to 3, top corners before bottom.
 */
namespace SRDebugger
{
    public enum PinAlignment
    {
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3
    }
}
