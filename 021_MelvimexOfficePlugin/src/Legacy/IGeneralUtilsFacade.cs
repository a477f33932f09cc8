/*
 * Declares hashing a string with SHA-256, with the hash returned as a string.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    public interface IGeneralUtilsFacade
    {
        string CalculateSHA256Hash(string input);
    }
}
