/*
 * Read-only lookups over inspector sessions, and resolution of a draft's sender SMTP address.
 */
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Provider.Contracts;

public interface IInspectorSessionProvider
{
    IInspectorSession?           Active { get; }
    IInspectorSession? ById(int id);
}

public interface ISmtpAddressProvider
{
    string? GetSenderSmtpAddressOfDraft(IMailItem mailItem);
}
