/*
 * Lobby windows implement this contract so other code can track the open-table count, show the
 * cashier or casino lobby, attach banner actions and log out.
 */
namespace CyneNor.Common
{
    using CyneNor.Server;
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;

    public interface IWinLobby
    {
        int NbTableOpen { get; set; }
        void SetBannerAction(Banner banner, Border border);
        void ShowCashier(Currency currency, bool deposit);
        void ShowCasinoLobby();
        void Logout();
    }
}
