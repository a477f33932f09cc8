/*
 * Hosts a notification label whose text is held in the NTA7516EmailNotificationText dependency
 * property. SetProvider formats a localized label with the provider name and assigns the result
 * through OnUIThread. An exception from InitializeComponent is logged via MelvimexCore and not
 * rethrown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Controls
{
    /// <summary>
    /// Interaction logic for SecureEmailNotificationBarPaneControl.xaml
    /// </summary>
    public partial class SecureEmailNotificationBarPaneControl : ContentHostedControl
    {
        /// <summary>
        /// Registered under NTA7516EmailNotificationText, the CLR property's name, which is the
        /// name bindings use rather than the field's name.
        /// </summary>
        public static readonly DependencyProperty NTA7516EmailNotificationProperty = DependencyProperty.Register("NTA7516EmailNotificationText", typeof(string), typeof(SecureEmailNotificationBarPaneControl), new PropertyMetadata());

        public string NTA7516EmailNotificationText
        {
            get { return (string)GetValue(NTA7516EmailNotificationProperty); }
            set { SetValue(NTA7516EmailNotificationProperty, value); }
        }

        public SecureEmailNotificationBarPaneControl()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                MelvimexCore.Get<ILogger>().LogException(exception);
            }
        }

        public void SetProvider(string provider)
        {
            OnUIThread(() => NTA7516EmailNotificationText = string.Format(ResourceProvider.GetString("melvimexNTA7516compliantEmailNotificationLabel"), provider));
        }
    }
}
