/*
 * Enumerates activation requests for changing a password, validating an email or recovering a lost
 * password, and is marked as flags.
 */
namespace CyneNor
{
    using System;

    [Flags]
    public enum ActivationMode
    {
        ChangePassword = 1,
        ValidateEmail = 2,
        LostPassword = 3
    }
}
