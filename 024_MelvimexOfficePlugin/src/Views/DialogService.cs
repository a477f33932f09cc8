/*
 * Opens a dialog modally. It asks the service provider for an instance of the window type, shows
 * it, and returns the window's dialog result.
 */
using System;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace Melvimex.OfficePlugin.Views
{
    public class DialogService : IDialogService
    {
        private readonly IServiceProvider _serviceProvider;

        public DialogService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public bool? ShowDialog<TDialog>() where TDialog : Window
        {
            // Throws when TDialog is not registered. A transient registration gives a new window
            // on each call.
            var dialog = _serviceProvider.GetRequiredService<TDialog>();
            return dialog.ShowDialog();
        }
    }
}
