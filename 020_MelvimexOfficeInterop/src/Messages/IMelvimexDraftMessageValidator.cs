namespace Melvimex.Office.Interop.Messages;

using Melvimex.Messages;

/// <summary>
/// Validates a draft message (its recipients, envelope and content checks).
/// </summary>
public interface IMelvimexDraftMessageValidator
{
    void Validate(IMelvimexDraftMessage message);
}
