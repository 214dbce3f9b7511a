/*
 * Kinds of source a gift can come from, with the first member as the zero default.
 */
namespace CyneNor.Server
{
    public enum GiftProviderType
    {
        ChainOfReferer,
        Skin
    }
}
