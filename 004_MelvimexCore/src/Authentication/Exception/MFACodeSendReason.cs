/*
 * Names two outcomes of sending an MFA code; Failed is the default value.
 */
namespace Melvimex.Core.Authentication.Exception
{
    public enum MFACodeSendReason
    {
        Failed,
        Queued
    }
}
