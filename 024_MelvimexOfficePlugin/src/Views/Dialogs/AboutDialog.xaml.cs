/*
 * A window bound to the AboutDialogViewModel passed in by the container; its close button shuts
 * it.
 */
using System.Windows;
using Melvimex.OfficePlugin.ViewModels.ViewModels;

namespace Melvimex.OfficePlugin.Views.Dialogs
{
    public partial class AboutDialog : Window
    {
        public AboutDialog(AboutDialogViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }
    }
}
