/*
 * Shows a progress toast while an incoming message's attachments are decrypted and attached. It
 * closes itself once progress reaches 100, or when the user cancels. Progress is the decryption's
 * attached-file count plus a count passed in at construction, divided by the decryption's total.
 * Each change event from the message recomputes progress on the window's dispatcher and then
 * checks whether to close. Every close goes through ToastSingleton, keyed by this window's type.
 */
namespace Melvimex.Internal.WPF.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    using Melvimex.Common;
    using Melvimex.Common.Types;
    using Melvimex.Internal.Models.Interfaces;
    using static Melvimex.Internal.Utils.GeneralUtils;
    using Melvimex.Internal.WPF.Wrappers;
    using Melvimex.Localization.Provider;

    /// <summary>
    /// Interaction logic for DecryptMailToast.xaml
    /// </summary>
    public partial class DecryptMailToast : Window
    {
        private readonly IMelvimexIncomingMessage _melvimexIncomingMessage;

        /// <summary>
        /// Files attached before this toast was created. It is added to the decryption's own count,
        /// so progress starts above zero when some work is already done.
        /// </summary>
        private readonly int _filesAlreadyAttached;

        /// <summary>
        /// Initializes a new instance of the <see cref="DecryptMailToast"/> class.
        /// </summary>
        public DecryptMailToast(IMelvimexIncomingMessage melvimexIncomingMessage, int filesAlreadyAttached, WindowPosition windowPosition)
        {
            // Created first because UpdatePercentageCompleted writes its Value and the XAML
            // bindings read it.
            this.PercentageCompleted = new NotifyWrapper<int>(this.Dispatcher);

            melvimexIncomingMessage.PropertyChanged += this.MelvimexIncomingMessage_PropertyChanged;
            this._melvimexIncomingMessage = melvimexIncomingMessage;
            this._filesAlreadyAttached = filesAlreadyAttached;

            this.UpdatePercentageCompleted();

            this.InitializeComponent();

            // Only the rectangle's size feeds the position. Example: width 1000, height 800 and a
            // 300 by 150 toast give Left = 500 - 150 + 200 = 550 and Top = 400 - 75 - 160 = 165.
            var width = windowPosition.Right - windowPosition.Left;
            var height = windowPosition.Bottom - windowPosition.Top;

            // Decreast top à 20% of height, increase left à 20% of the width
            this.Left = ((width / 2) - (this.Width / 2)) + (width * 0.2);
            this.Top = ((height / 2) - (this.Height / 2)) - (height * 0.2);

            this.DecryptMailToastTitle.Text = string.Format(ResourceProvider.GetString("melvimexDecryptMailToast_MainText"), melvimexIncomingMessage?.Conversation?.Subject);
        }

        /// <summary>
        /// Gets the percentage completed.
        /// </summary>
        public NotifyWrapper<int> PercentageCompleted { get; }

        private void CheckToCloseDialog(bool force = false)
        {
            // IMPORTANT: CloseDialogBase should only be called in this function
            if (this.PercentageCompleted.Value >= 100 || force)
            {
                ToastSingleton<Window>.CloseDialogBase(typeof(DecryptMailToast));
            }
        }

        /// <summary>
        /// Progress may already be at 100 before the window loads, and then no further change event
        /// may arrive, so the check also runs here.
        /// </summary>
        private void MainDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Closes when containing 100%
            this.CheckToCloseDialog();
        }

        private void UpdatePercentageCompleted()
        {
            var filesAttached = this._melvimexIncomingMessage.Decryption.AttachedFiles + this._filesAlreadyAttached;
            // Example: 2 decrypted plus 1 already attached out of 4 gives 75. 1 of 3 gives 33.33,
            // which the cast truncates to 33.
            this.PercentageCompleted.Value = (int)(((double)filesAttached / (double)this._melvimexIncomingMessage.Decryption.TotalFilesToAdd) * 100.0);
            MelvimexCore.Get<Common.Interfaces.ILogger>().LogMessage($"Updating decryption toast percentage: {this.PercentageCompleted.Value}", ELogLevel.Info);
        }

        private void MelvimexIncomingMessage_PropertyChanged(object sender, Common.Model.PropertyChangedEventArgs e)
        {
            switch (e.ChangedProperty)
            {
                case Common.Model.EPropertyChanged.MelvimexMessageIncomingMessageDecryptionAttachedFilesChanged:
                    // Invoke runs synchronously on the window's thread, so the wrapper write and
                    // the close happen there whichever thread raised the event.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.UpdatePercentageCompleted();
                        this.CheckToCloseDialog();
                    }));
                    break;
            }
        }

        private void CancelButton_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this._melvimexIncomingMessage.Decryption.StartCancellingDecryptionProcess();
            // Closes as soon as cancellation starts, without waiting for it or for progress.
            ToastSingleton<Window>.CloseDialogBase(typeof(DecryptMailToast));
        }
    }
}
