/*
 * Sets the stack level an automatic rebuy tops up to, with TableMinimum as the default.
 */
namespace CyneNor.Server
{
    public enum AutoRebuyAddChipsTo
    {
        TableMinimum,
        TableDefault,
        TableMaximum
    }
}
