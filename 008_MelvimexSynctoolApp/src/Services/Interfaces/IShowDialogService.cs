/*
 * Asynchronous dialogs built on MahApps Metro: a message dialog resolving to the
 * MessageDialogResult of the pressed button, and a password prompt resolving to a string that may
 * be null.
 */
using MahApps.Metro.Controls.Dialogs;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Synctool.App.Services.Interfaces
{
    public interface IShowDialogService
    {
        Task<MessageDialogResult> ShowDialog(string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings? settings = null);
        Task<string?> ShowPasswordDialog(string title, string message, LoginDialogSettings? settings = null);
    }
}
