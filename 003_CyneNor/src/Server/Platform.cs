/*
 * Kinds of client or source platform, with Unknown as the zero default.
 */
namespace CyneNor.Server
{
    public enum Platform
    {
        Unknown,
        Windows,
        Html,
        Android,
        iOs,
        Api,
        Admin,
        Mac,
        Bot,
        Abo
    }
}
