/*
 * Seven length units for snapping, from Meter at 0 to Parsec.
 */
namespace ProGrids
{
    public enum SnapUnit
    {
        Meter = 0,
        Centimeter = 1,
        Millimeter = 2,
        Inch = 3,
        Foot = 4,
        Yard = 5,
        Parsec = 6
    }
}
