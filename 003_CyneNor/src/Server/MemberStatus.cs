/*
 * Member verification state, with Unverified as the zero default.
 */
namespace CyneNor.Server
{
    public enum MemberStatus
    {
        Unverified,
        Pending,
        Verified
    }
}
