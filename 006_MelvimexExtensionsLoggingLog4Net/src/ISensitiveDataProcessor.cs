namespace Melvimex.Extensions.Logging.Log4Net;

/// <summary>
/// Masks sensitive data in a log message before it is written.
/// </summary>
internal interface ISensitiveDataProcessor
{
    string Process(string message);
}
