/*
 * Session kinds are cash games or tournaments, and the values start at 2.
 */
namespace CyneNor.Models
{
    public enum SessionType
    {
        CashGames = 2,
        Tournaments = 3
    }
}
