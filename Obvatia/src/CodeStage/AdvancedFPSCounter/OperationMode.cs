/*
 * Byte-backed modes, ordered Disabled, Background, Normal, numbered 0 to 2.
 */
namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode : byte
    {
        Disabled = 0,
        Background = 1,
        Normal = 2
    }
}
