/*
 * Two display modes, with Undefined as the implicit default 0.
 */
namespace CyneNor.Models
{
    public enum DisplayMode
    {
        Undefined,
        GameCommands
    }
}
