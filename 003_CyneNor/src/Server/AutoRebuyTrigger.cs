/*
 * Sets the condition that starts an automatic rebuy, and Off is the zero default.
 */
namespace CyneNor.Server
{
    public enum AutoRebuyTrigger
    {
        Off,
        OutOfChips,
        UnderTableMin,
        UnderTableDefault,
        UnderTableMax
    }
}
