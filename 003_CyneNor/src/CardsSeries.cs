/*
 * Numbers three card series from 1, so the default value 0 matches no member.
 */
namespace CyneNor
{
    public enum CardsSeries
    {
        Community = 1,
        Serie1 = 2,
        Serie2 = 3
    }
}
