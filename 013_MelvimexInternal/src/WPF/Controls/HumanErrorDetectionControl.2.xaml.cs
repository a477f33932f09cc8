/*
 * Code-behind for a control that shows a list of human-error actions and lets the user dismiss one
 * by clicking its PackIcon. The icon's DataContext is expected to be the action itself, so the
 * handler finds the clicked item through the sender and not through the bound list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melvimex.Internal.Models;

namespace Melvimex.Internal.WPF.Controls
{
  public partial class HumanErrorDetectionControl : UserControl
  {
    public static readonly DependencyProperty HumanErrorDetectionActionProperty
    = DependencyProperty.Register(nameof(HumanErrorDetectionAction), typeof(List<MelvimexHumanErrorAction>), typeof(HumanErrorDetectionControl), new PropertyMetadata());
    public List<MelvimexHumanErrorAction> HumanErrorDetectionAction
    {
      get => (List<MelvimexHumanErrorAction>)GetValue(HumanErrorDetectionActionProperty);
      set => SetValue(HumanErrorDetectionActionProperty, value);
    }

    public HumanErrorDetectionControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// A sender that is not a PackIcon, or an icon whose DataContext is not a
    /// MelvimexHumanErrorAction, is ignored silently; otherwise IgnoreHumanErrorAction is called on
    /// that single item.
    /// </summary>
    private void PackIcon_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      var packIcon = sender as MaterialDesignThemes.Wpf.PackIcon;

      if (packIcon != null)
      {
        var humanErrorDetectionAction = packIcon.DataContext as MelvimexHumanErrorAction;

        humanErrorDetectionAction?.IgnoreHumanErrorAction();
      }
    }
  }
}
