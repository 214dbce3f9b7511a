/*
 * Bug reporting is disabled, enabled or blocked, numbered from 1.
 */
namespace CyneNor.Server
{
    public enum BugReportingStatus
    {
        Disabled = 1,
        Enabled = 2,
        Blocked = 3
    }
}
