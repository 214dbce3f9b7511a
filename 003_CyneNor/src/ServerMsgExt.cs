/*
 * Marks a ServerMsg as handled by writing a fixed marker into Value3, which IsHandled compares
 * against.
 */
using CyneNor.Server;

namespace CyneNor
{
    public static class ServerMsgExt
    {
        public static void Handled(this ServerMsg msg)
        {
            msg.Value3 = 777;
        }

        public static bool IsHandled(this ServerMsg msg)
        {
            return msg.Value3 == 777;
        }
    }
}
