namespace Melvimex.OfficePlugin.Legacy;

using Melvimex.Extensions.Logging.Log4Net;

/// <summary>
/// Hands the legacy hash calls to the one SHA-256 helper of the add-in (the log's sensitive-data
/// processor): upper-case hex of the ASCII bytes, empty for a blank input.
/// </summary>
internal class GeneralUtilsFacade : IGeneralUtilsFacade
{
    public string CalculateSHA256Hash(string input)
    {
        return SensitiveDataProcessor.CalculateSHA256Hash(input);
    }
}
