/*
 * Betting limit structure, where FixedLimit is 4 and value 3 is left unnamed.
 */
namespace CyneNor.Server
{
    public enum LimitType
    {
        Undefined,
        NoLimit,
        PotLimit,
        FixedLimit = 4
    }
}
