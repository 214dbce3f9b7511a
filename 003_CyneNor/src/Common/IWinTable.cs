namespace CyneNor.Common
{
    using CyneNor.Server.Models;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Table windows implement this contract to hold their Table and start hand replays.
    /// </summary>
    public interface IWinTable
    {
        Table Table { get; set; }
        void StartReplay(HandReplayData data);
    }
}
