/*
 * Options for a missing field: report a parse error, or substitute empty or null.
 */
namespace CyneNorServer.IO
{
    public enum MissingFieldAction
    {
        ParseError = 0,
        ReplaceByEmpty = 1,
        ReplaceByNull = 2
    }
}
