/*
 * Time units with explicit values from Hour = 0 to Month = 3.
 */
namespace Melvimex
{
    public enum TimeConstructType
    {
        Hour = 0,
        Day = 1,
        Week = 2,
        Month = 3
    }
}
