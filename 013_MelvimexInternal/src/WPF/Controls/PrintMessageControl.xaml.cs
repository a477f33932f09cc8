using System;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Internal.WPF.Controls
{
    /// <summary>
    /// Interaction logic for PrintMessageControl.xaml
    /// </summary>
    public partial class PrintMessageControl : UserControl
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this resolves from MelvimexCore
        /// before InitializeComponent.
        /// </summary>
        protected readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();

        public PrintMessageControl()
        {
            // A failure while loading the XAML is logged rather than thrown. The control is still
            // created, only without its document viewer.
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<ILogger>().LogException(exception);
            }
        }
    }
}
