/*
 * Kinds of bonus gift, with Unknown as the zero default.
 */
namespace CyneNor.Server
{
    public enum GiftType
    {
        Unknown,
        SignupBonus,
        DepositBonus,
        RakeBack,
        ReferAFriendRegister,
        ReferAFriendReferrer
    }
}
