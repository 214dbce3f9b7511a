/*
 * Card sort orders, numbered 1 to 4, so 0 names no order.
 */
namespace CyneNor
{
    public enum SortCards
    {
        Default = 1,
        Descending = 2,
        Ascending = 3,
        ByColorDescending = 4
    }
}
