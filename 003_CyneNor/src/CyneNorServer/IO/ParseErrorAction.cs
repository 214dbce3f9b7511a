/*
 * Options on a parse error: raise an event, skip to the next line, or throw.
 */
namespace CyneNorServer.IO
{
    public enum ParseErrorAction
    {
        RaiseEvent = 0,
        AdvanceToNextLine = 1,
        ThrowException = 2
    }
}
