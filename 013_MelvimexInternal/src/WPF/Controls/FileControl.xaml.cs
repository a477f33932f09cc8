/*
 * Displays one file wrapper from a message, with dependency properties that toggle its badge,
 * remove button, mouse-over and advanced controls, all defaulting to true. Double-click opens the
 * file unless AllowShowFile is false or the name ends in ".zip". Clicking the remove viewbox, or
 * pressing Enter or Space while RemoveItem has focus, removes a removable file from its message.
 * Each action runs inside CallWrapper.
 */
using Melvimex.Internal.WPF.Wrappers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.WPF.Controls
{
    /// <summary>
    /// Interaction logic for FileControl.xaml
    /// </summary>
    public partial class FileControl : UserControl
    {
        public FileControl()
        {
            try
            {
                // PreviewKeyDown tunnels, so this control sees key presses before child elements
                // such as RemoveItem.
                PreviewKeyDown += HandleKeyDown;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        public static readonly DependencyProperty AllowShowFileProperty = DependencyProperty.Register(nameof(AllowShowFile), typeof(bool), typeof(FileControl), new PropertyMetadata(true));

        public static readonly DependencyProperty FileProperty = DependencyProperty.Register(nameof(File), typeof(MelvimexFileWrapper), typeof(FileControl), new PropertyMetadata());

        public static readonly DependencyProperty ShowAdvancedControlsProperty = DependencyProperty.Register(nameof(ShowAdvancedControls), typeof(bool), typeof(FileControl), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty ShowBadgeProperty = DependencyProperty.Register(nameof(ShowBadge), typeof(bool), typeof(FileControl), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowMouseOverProperty = DependencyProperty.Register(nameof(ShowMouseOver), typeof(bool), typeof(FileControl), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowRemoveProperty = DependencyProperty.Register(nameof(ShowRemove), typeof(bool), typeof(FileControl), new PropertyMetadata(true));

        public bool AllowShowFile
        {
            get => (bool)GetValue(AllowShowFileProperty);
            set => SetValue(AllowShowFileProperty, value);
        }

        public MelvimexFileWrapper File
        {
            get => (MelvimexFileWrapper)GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }

        public bool ShowAdvancedControls
        {
            get => (bool)GetValue(ShowAdvancedControlsProperty);
            set => SetValue(ShowAdvancedControlsProperty, value);
        }

        public bool ShowBadge
        {
            // Only code that reads this CLR property gets the FullySecured check; WPF bindings
            // read the stored dependency property value directly.
            get => (bool)GetValue(ShowBadgeProperty) && File.FullySecured;
            set => SetValue(ShowBadgeProperty, value);
        }

        public bool ShowMouseOver
        {
            get => (bool)GetValue(ShowMouseOverProperty);
            set => SetValue(ShowMouseOverProperty, value);
        }

        public bool ShowRemove
        {
            get => (bool)GetValue(ShowRemoveProperty);
            set => SetValue(ShowRemoveProperty, value);
        }

        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (AllowShowFile)
            {
                CallWrapper.WrapCall(() =>
                {
                    // Set inside the wrapper, so the event is marked handled whenever
                    // AllowShowFile is true, including for .zip files.
                    e.Handled = true;
                    var extension = System.IO.Path.GetExtension(File.Item.Identifier.Name);
                    // The comparison is case-sensitive, so a name ending in ".ZIP" still opens.
                    if (extension != ".zip")
                    {
                        File.Item.OpenFile();
                    }
                });
            }
        }

        private void Viewbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                e.Handled = true;
                var content_ = File;
                // A null file or item and a non-removable item are ignored, but the click is still
                // marked handled.
                if (content_?.Item != null && content_.Item.Removable)
                {
                    content_.Item.RemoveFromMessage();
                }
            });
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Removal needs Enter or Space while RemoveItem itself has keyboard focus; the key
            // event is not marked handled.
            if ((e.Key == Key.Return || e.Key == Key.Space) && RemoveItem.IsFocused)
            {
                CallWrapper.WrapCall(() =>
                {
                    var content_ = File;
                    if (content_?.Item != null && content_.Item.Removable)
                    {
                        content_.Item.RemoveFromMessage();
                    }
                });
            }
        }
    }
}
