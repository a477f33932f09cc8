/*
 * Dialog with no logic of its own beyond loading its markup.
 */
using System.Windows.Controls;
using Melvimex.Accounts;
using Melvimex.Internal.WPF.Custom;

namespace Melvimex.Internal.WPF.Dialogs
{
  public partial class TestDialog : MelvimexDialogBase
  {
    public TestDialog()
    {
      InitializeComponent();
    }
  }
}
