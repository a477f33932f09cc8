/*
 * Names two outcomes of retrieving an MFA code; Failed is the default value.
 */
namespace Melvimex.Core.Authentication.Exception
{
    public enum MFACodeRetrievalReason
    {
        Failed,
        Empty
    }
}
