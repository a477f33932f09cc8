using MahApps.Metro.Controls.Dialogs;
using System.Threading.Tasks;
using System.Windows;
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.Services
{
    /// <summary>
    /// Shows the app's message and password dialogs over the main window, through MahApps' dialog coordinator.
    /// </summary>
    internal class ShowDialogService : IShowDialogService
    {
        private readonly IDialogCoordinator _dialogCoordinator;

        public ShowDialogService(IDialogCoordinator dialogCoordinator)
        {
            _dialogCoordinator = dialogCoordinator;
        }

        public Task<MessageDialogResult> ShowDialog(string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings? settings = null)
        {
            return OnUiThread(() => _dialogCoordinator.ShowMessageAsync(Context, title, message, style, settings));
        }

        /// <summary>
        /// Null when the dialog is cancelled.
        /// </summary>
        public async Task<string?> ShowPasswordDialog(string title, string message, LoginDialogSettings? settings = null)
        {
            var result = await OnUiThread(() => _dialogCoordinator.ShowLoginAsync(Context, title, message, settings));
            return result?.Password;
        }

        // The coordinator finds the window by the view model it shows.
        private static object Context => Application.Current?.MainWindow?.DataContext;

        // Some callers (help pages, profile loads) run on worker threads; dialogs belong to the window's thread.
        private static Task<T> OnUiThread<T>(Func<Task<T>> show)
        {
            return Application.Current.Dispatcher.Invoke(show);
        }
    }
}
