/*
 * Code-behind for an attachment item whose display options are dependency properties bound around
 * a MelvimexFileWrapper. Double-clicking opens the file unless AllowShowFile is off or the
 * extension is ".zip". Clicking the remove viewbox, or pressing Return or Space while RemoveItem
 * has focus, removes the file from its message when it is removable. Each action runs inside
 * CallWrapper.WrapCall.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Controls {
    public partial class FileControl {
        /// <summary>
        /// Every registration below defaults to true except File, whose empty metadata leaves it
        /// null until set.
        /// </summary>
        public static readonly DependencyProperty AllowShowFileProperty =
            DependencyProperty.Register("AllowShowFile", typeof(bool), typeof(FileControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty FileProperty =
            DependencyProperty.Register("File", typeof(MelvimexFileWrapper), typeof(FileControl),
                new PropertyMetadata());

        public static readonly DependencyProperty ShowAdvancedControlsProperty =
            DependencyProperty.Register("ShowAdvancedControls", typeof(bool), typeof(FileControl),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty ShowBadgeProperty =
            DependencyProperty.Register("ShowBadge", typeof(bool), typeof(FileControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty ShowMouseOverProperty =
            DependencyProperty.Register("ShowMouseOver", typeof(bool), typeof(FileControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty ShowRemoveProperty =
            DependencyProperty.Register("ShowRemove", typeof(bool), typeof(FileControl),
                new PropertyMetadata(true));

        public bool AllowShowFile {
            get => (bool)GetValue(AllowShowFileProperty);
            set => SetValue(AllowShowFileProperty, value);
        }

        public MelvimexFileWrapper File {
            get => (MelvimexFileWrapper)GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }

        public bool ShowAdvancedControls {
            get => (bool)GetValue(ShowAdvancedControlsProperty);
            set => SetValue(ShowAdvancedControlsProperty, value);
        }

        public bool ShowBadge {
            // The CLR getter also requires File.FullySecured. WPF bindings and GetValue read the
            // stored value directly and skip this wrapper, so only code calling the property gets
            // the combined result.
            get => (bool)GetValue(ShowBadgeProperty) && File.FullySecured;
            set => SetValue(ShowBadgeProperty, value);
        }

        public bool ShowMouseOver {
            get => (bool)GetValue(ShowMouseOverProperty);
            set => SetValue(ShowMouseOverProperty, value);
        }

        public bool ShowRemove {
            get => (bool)GetValue(ShowRemoveProperty);
            set => SetValue(ShowRemoveProperty, value);
        }

        public FileControl() {
            try {
                // PreviewKeyDown tunnels, so this handler sees keys before the focused child does.
                PreviewKeyDown += HandleKeyDown;
                InitializeComponent();
            }
            catch (Exception e) {
                MelvimexCore.Get<ILogger>().LogException(e);
            }
        }

        private void OnDoubleClick(object sender, MouseButtonEventArgs e) {
            // When AllowShowFile is false the event is left unhandled and nothing opens.
            if (AllowShowFile)
                CallWrapper.WrapCall(() => {
                    e.Handled = true;
                    // Path.GetExtension keeps the dot, e.g. "a.zip" gives ".zip", which matches
                    // the comparison and suppresses opening.
                    var extension = Path.GetExtension(File.Item.Identifier.Name);
                    if (extension != ".zip") {
                        File.Item.OpenFile();
                    }
                });
        }

        private void Viewbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // The file is read once into a local, and removal happens only when an item exists and
            // reports Removable.
            CallWrapper.WrapCall(() => {
                e.Handled = true;
                var file = File;
                if (file?.Item != null && file.Item.Removable)
                    file.Item.RemoveFromMessage();
            });
        }

        private void HandleKeyDown(object sender, KeyEventArgs e) {
            // Acts only when the RemoveItem element itself holds focus. It does not set e.Handled,
            // so the key still reaches the focused element.
            if ((e.Key == Key.Return || e.Key == Key.Space) && RemoveItem.IsFocused) {
                CallWrapper.WrapCall(() => {
                    var file = File;
                    if (file?.Item != null && file.Item.Removable)
                        file.Item.RemoveFromMessage();
                });
            }
        }
    }
}
