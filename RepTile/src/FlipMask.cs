/*
 * Byte-sized flags with one bit per axis, so any set of axes combines into one value by OR.
 */
namespace RepTile
{
    [System.Flags()]
    enum FlipMask : byte
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4
    }
}
