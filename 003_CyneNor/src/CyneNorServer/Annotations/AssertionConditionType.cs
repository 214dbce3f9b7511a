/*
 * Names four assertion conditions an annotation can state, coded 0 through 3.
 */
namespace CyneNorServer.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }
}
