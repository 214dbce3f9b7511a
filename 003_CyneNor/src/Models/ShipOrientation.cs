/*
 * Direction of a ship placed on the board, numbered 1 and 2.
 */
namespace CyneNor.Models
{
    public enum ShipOrientation
    {
        Vertical = 1,
        Horizontal = 2
    }
}
