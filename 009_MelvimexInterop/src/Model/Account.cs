/*
 * Wraps an Outlook account to expose its SMTP address, and releases the COM object when the
 * wrapper is finalized.
 */
using Microsoft.Office.Interop.Outlook;
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Model;

public class Account : IAccount
{
    private readonly Microsoft.Office.Interop.Outlook.Account _account;

    /// <summary>
    /// Null when no account object was given.
    /// </summary>
    public string? SmtpAddress => _account?.SmtpAddress;

    public Account(Microsoft.Office.Interop.Outlook.Account account)
    {
        _account = account;
    }

    ~Account()
    {
        if (_account != null)
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(_account);
        }
    }
}
