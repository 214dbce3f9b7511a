/*
 * Custom messages implementing this expose only a read-only message type.
 */
namespace CyneNor.Server
{
    using System;

    public interface ICustomMessage
    {
        CustomMessageType Type { get; }
    }
}
