/*
 * Lifecycle states of an uploaded avatar, with Submit as the zero default.
 */
namespace CyneNor.Server
{
    public enum NewAvatarUploadStatus
    {
        Submit,
        Approved,
        Reject,
        Canceled,
        Archived
    }
}
