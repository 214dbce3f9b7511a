/*
 * Phone verification states, with Unverified as the zero default.
 */
namespace CyneNor.Server
{
    public enum PhoneStatus
    {
        Unverified,
        Rejected,
        Locked,
        Verified,
        Duplicated
    }
}
