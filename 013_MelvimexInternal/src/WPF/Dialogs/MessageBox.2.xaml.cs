using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    /// This MessageBox is a drop in replacement for the official WPF-MessageBox whcih does not conform to Microsoft's supported styles.
    /// </summary>
    public partial class MessageBox : MelvimexWindowBase
    {
        #region Constructor

        /// <summary>
        /// Create and initialize a new MessageBox
        /// </summary>
        /// <param name="title">The title of the MessageBox</param>
        /// <param name="message">The message to display</param>
        /// <param name="icon">The type of box</param>
        /// <param name="buttons">The (optional) buttons texts to use, otherwise the default texts will be used</param>
        /// <param name="defaultButton">The 0-based index number of the button that will be the initial "selected" button. Optionally overridable when constructing a message box</param>
        /// <param name="cancelButton">The 0-based index number of the button that will be "selected" when pressing escape. Optionally overridable when constructing a message box</param>
        public MessageBox(
            string title,
            string message,
            EMessageBoxIcon icon = EMessageBoxIcon.Information,
            IEnumerable<string> buttons = null,
            int defaultButton = 0,
            int cancelButton = 1,
            SolidColorBrush foregroundIconBrush = null) : base()
        {
            // Any failure during setup is only logged, so the constructor never throws and the box
            // may show partly initialized.
            try
            {
                BigIcon = icon;
                Message = message;
                DefaultButton = defaultButton;
                CancelButton = cancelButton;
                // SelectedButton starts at the cancel index, so closing the window without
                // clicking a button reports the cancel button.
                SelectedButton = cancelButton;
                SetForegroundIconBrush(icon, foregroundIconBrush);

                // Buttons are added before InitializeComponent so the ItemsControl finds them on
                // first binding; with null buttons the list stays empty.
                buttons?.Map(Buttons.Add);

                Title = title;
                // Title is set before InitializeComponent, and InitBase must run after it as the
                // base class requires.
                InitializeComponent();
                InitBase();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        #endregion Constructor

        #region Properties

        public EMessageBoxIcon BigIcon { get; }

        public bool ButtonClicked { get; private set; }

        public ObservableCollection<string> Buttons { get; } = new ObservableCollection<string>();

        public int CancelButton { get; }

        public int DefaultButton { get; }

        /// <summary>
        /// Color of the Icon.
        /// </summary>
        public SolidColorBrush ForegroundIconBrush { get; private set; }

        public string Message { get; }

        /// <summary>
        /// Returns the 0-based Button ID that was clicked.
        /// This may also be a forced value when the MessageBox is closed without pressing a "not-null" button.
        /// </summary>
        public int SelectedButton { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The Tag holds the item's AlternationIndex; AlternationCount is bound to Buttons.Count,
        /// so the Tag equals the 0-based button position.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                ButtonClicked = true;
                // Only a real button click sets ButtonClicked; any other sender still closes the
                // box and keeps the cancel index.
                SelectedButton = (int)button.Tag;
            }
            Close();
        }

        private void SetForegroundIconBrush(EMessageBoxIcon icon, SolidColorBrush foregroundIconBrush)
        {
            if (foregroundIconBrush == null)
            {
                // Icon values other than Information, Warning and Error keep this default Color,
                // which is transparent black.
                Color colorFromString = new Color();

                if (icon == EMessageBoxIcon.Information)
                {
                    colorFromString = (Color)ColorConverter.ConvertFromString("#FF0B74E7");
                }
                else if (icon == EMessageBoxIcon.Warning)
                {
                    colorFromString = (Color)ColorConverter.ConvertFromString("#FFFF8800");
                }
                else if (icon == EMessageBoxIcon.Error)
                {
                    // This string has six hex digits, so it is read as RGB with full alpha.
                    colorFromString = (Color)ColorConverter.ConvertFromString("#FF4400");
                }

                ForegroundIconBrush = new SolidColorBrush(colorFromString);
            }
            else
            {
                ForegroundIconBrush = foregroundIconBrush;
            }
        }

        #endregion Methods
    }
}
