/*
 * Code-behind for a notification bar pane whose text is a localized label with a provider name
 * formatted into it. SetProvider builds the text through the base class's OnUIThread and stores it
 * in a string dependency property that the view binds to.
 */
using System;
using System.Windows;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Controls
{
  public partial class SecureEmailNotificationBarPaneControl : ContentHostedControl
  {
    /// <summary>
    /// Registered under the name of NTA7516EmailNotificationText, so bindings use that property
    /// name and not the field name.
    /// </summary>
    public static readonly DependencyProperty NTA7516EmailNotificationProperty
      = DependencyProperty.Register($"{nameof(NTA7516EmailNotificationText)}", typeof(string), typeof(SecureEmailNotificationBarPaneControl), new PropertyMetadata());

    public string NTA7516EmailNotificationText
    {
      get => (string)GetValue(NTA7516EmailNotificationProperty);
      set => SetValue(NTA7516EmailNotificationProperty, value);
    }

    /// <summary>
    /// A failure in InitializeComponent is logged at Info level and swallowed, so the control is
    /// still constructed even if its visual content failed to load.
    /// </summary>
    public SecureEmailNotificationBarPaneControl()
    {
      try
      {
        InitializeComponent();
      }
      catch (Exception ex)
      {
        Melvimex.Common.MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(ex, Common.Types.ELogLevel.Info, null);
      }
    }

    /// <summary>
    /// The provider is passed as the first format argument to the localized resource string.
    /// </summary>
    public void SetProvider(string provider)
    {
      OnUIThread(() =>
      {
      NTA7516EmailNotificationText = string.Format(ResourceProvider.GetString("melvimexNTA7516compliantEmailNotificationLabel"), provider);
      });
    }
  }
}
