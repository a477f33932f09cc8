using System.Windows;

namespace Melvimex.OfficePlugin.Views
{
    /// <summary>
    /// Opens the add-in's dialogs, each built by the service container with its view model.
    /// </summary>
    public interface IDialogService
    {
        bool? ShowDialog<TDialog>() where TDialog : Window;
    }
}
