/*
 * Byte-backed enum with three ordered levels, from Normal up to Critical.
 */
namespace CodeStage.AdvancedFPSCounter
{
    public enum FPSLevel : byte
    {
        Normal = 0,
        Warning = 1,
        Critical = 2
    }
}
