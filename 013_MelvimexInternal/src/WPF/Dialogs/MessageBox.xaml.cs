/*
 * A message dialog showing a title, message, icon and caller-supplied button captions. The
 * constructor fills the bindable properties before InitializeComponent so the markup sees them.
 * SelectedButton starts at cancelButton, so a window closed without a button click reports the
 * cancel index with ButtonClicked false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Internal.WPF.Dialogs
{
    public partial class MessageBox : MelvimexWindowBase
    {
        public EMessageBoxIcon BigIcon { get; }

        public bool ButtonClicked { get; private set; }

        public int CancelButton { get; }

        public ObservableCollection<string> Buttons { get; } = new ObservableCollection<string>();

        public int DefaultButton { get; }

        public SolidColorBrush ForegroundIconBrush { get; private set; }

        public string Message { get; }

        public int SelectedButton { get; private set; }

        public MessageBox(string title, string message, EMessageBoxIcon icon = EMessageBoxIcon.Information,
                IEnumerable<string> buttons = null, int defaultButton = 0, int cancelButton = 1,
                SolidColorBrush foregroundIconBrush = null) :
            base(true)
        {
            try
            {
                BigIcon = icon;
                Message = message;
                DefaultButton = defaultButton;
                CancelButton = cancelButton;
                SelectedButton = cancelButton;
                SetForegroundIconBrush(icon, foregroundIconBrush);

                buttons?.Map(Buttons.Add);

                Title = title;

                InitializeComponent();

                InitBase();
            }
            catch (Exception e)
            {
                // A failure is logged and not rethrown, so the caller still gets a window that may
                // lack its content.
                MelvimexCore.Get<ILogger>().LogException(e);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                ButtonClicked = true;
                // The unboxing cast needs each button's Tag to hold an int; that number becomes
                // SelectedButton.
                SelectedButton = (int)button.Tag;
            }

            Close();
        }

        private void SetForegroundIconBrush(EMessageBoxIcon icon, SolidColorBrush foregroundIconBrush)
        {
            // Without an explicit brush the colour follows the icon; an icon other than
            // Information, Warning or Error gets a default-constructed Color.
            if (foregroundIconBrush == null)
            {
                Color color = new Color();
                if (icon == EMessageBoxIcon.Information)
                    color = (Color)ColorConverter.ConvertFromString("#FF0B74E7");
                else if (icon == EMessageBoxIcon.Warning)
                    color = (Color)ColorConverter.ConvertFromString("#FFFF8800");
                else if (icon == EMessageBoxIcon.Error)
                    color = (Color)ColorConverter.ConvertFromString("#FF4400");
                ForegroundIconBrush = new SolidColorBrush(color);
            }
            else
            {
                ForegroundIconBrush = foregroundIconBrush;
            }
        }
    }
}
