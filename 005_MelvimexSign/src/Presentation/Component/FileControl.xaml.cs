/*
 * Presents one file in the signing view as a WPF control. The host binds the file model, the
 * account and the document state through dependency properties. Button clicks in the markup become
 * plain events (SelectFile, Delete, DownloadOriginal, DownloadReport) for the host to handle, and
 * the select and both download clicks are first reported to an analytics logger with the button's
 * Uid and the bound account. Changes to ReadMode, DocumentCanBeSigned or IsFullySigned raise
 * PropertyChanged for IsAuditLogAvailable, so bindings on that derived value are read again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Melvimex.Accounts;
using Melvimex.Presentation.Component;
using Melvimex.Sign.Analytics.Logger.Contracts;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.Component
{
    /// <summary>
    /// Interaction logic for FileControl.xaml
    /// </summary>
    public partial class FileControl : ContainerAwareControl, System.ComponentModel.INotifyPropertyChanged
    {
        public static readonly DependencyProperty FileProperty =
            DependencyProperty.Register(
                "File",
                typeof(FileViewModel),
                typeof(FileControl),
                new PropertyMetadata(default(FileViewModel)));

        public static readonly DependencyProperty ReadModeProperty =
            DependencyProperty.Register(
                "ReadMode",
                typeof(bool),
                typeof(FileControl),
                new PropertyMetadata(false, OnReadModeChanged));

        public static readonly DependencyProperty DocumentCanBeSignedProperty =
            DependencyProperty.Register(
                "DocumentCanBeSigned",
                typeof(bool),
                typeof(FileControl),
                new PropertyMetadata(false, OnDocumentCanBeSignedChanged));

        /// <summary>
        /// Uses the DocumentCanBeSigned callback, so a change here also refreshes
        /// IsAuditLogAvailable, which is derived from this value.
        /// </summary>
        public static readonly DependencyProperty IsFullySignedProperty =
            DependencyProperty.Register(
                "IsFullySigned",
                typeof(bool),
                typeof(FileControl),
                new PropertyMetadata(false, OnDocumentCanBeSignedChanged));

        public static readonly DependencyProperty AccountProperty =
            DependencyProperty.Register(
                "Account",
                typeof(IAccount),
                typeof(FileControl),
                new PropertyMetadata(default(IAccount)));

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event System.EventHandler<EventArgs> SelectFile;
        public event System.EventHandler<EventArgs> Delete;
        public event System.EventHandler<EventArgs> DownloadOriginal;
        public event System.EventHandler<EventArgs> DownloadReport;

        /// <summary>
        /// Resolved once per instance through the static Get when the field initializer runs,
        /// before the constructor calls InitializeComponent.
        /// </summary>
        private readonly IAnalyticsLoggerWrapper _analyticsLoggerWrapper = Get<IAnalyticsLoggerWrapper>();

        public FileViewModel File
        {
            get => (FileViewModel)GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }

        public bool ReadMode
        {
            get => (bool)GetValue(ReadModeProperty);
            set => SetValue(ReadModeProperty, value);
        }

        public bool DocumentCanBeSigned
        {
            get => (bool)GetValue(DocumentCanBeSignedProperty);
            set => SetValue(DocumentCanBeSignedProperty, value);
        }

        public bool IsFullySigned
        {
            get => (bool)GetValue(IsFullySignedProperty);
            set => SetValue(IsFullySignedProperty, value);
        }

        public IAccount Account
        {
            get => (IAccount)GetValue(AccountProperty);
            set => SetValue(AccountProperty, value);
        }

        /// <summary>
        /// A plain CLR property with no dependency property behind it, so bindings only see a new
        /// value when Refresh raises PropertyChanged for it.
        /// </summary>
        public bool IsAuditLogAvailable => IsFullySigned;

        public FileControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static callback given in the property metadata; WPF passes the owning instance as d, and
        /// the cast guard returns early for any other type.
        /// </summary>
        private static void OnReadModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var referrer = d as FileControl;

            if (referrer == null)
                return;

            referrer.Refresh();
        }

        private static void OnDocumentCanBeSignedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var referrer = d as FileControl;

            if (referrer == null)
                return;

            referrer.Refresh();
        }

        private void OnSelect(object sender, RoutedEventArgs e)
        {
            // The Uid is read from the sending Button; a sender that is not a Button logs a null
            // id instead of throwing.
            _analyticsLoggerWrapper.LogButtonClicked((sender as Button)?.Uid, Account);
            SelectFile?.Invoke(this, EventArgs.Empty);
        }

        private void OnDelete(object sender, RoutedEventArgs e)
        {
            // Unlike the select and download handlers, this one raises its event without an
            // analytics call.
            Delete?.Invoke(this, EventArgs.Empty);
        }

        private void OnDownloadOriginal(object sender, RoutedEventArgs e)
        {
            _analyticsLoggerWrapper.LogButtonClicked((sender as Button)?.Uid, Account);
            DownloadOriginal?.Invoke(this, EventArgs.Empty);
        }

        private void OnDownloadReport(object sender, RoutedEventArgs e)
        {
            _analyticsLoggerWrapper.LogButtonClicked((sender as Button)?.Uid, Account);
            DownloadReport?.Invoke(this, EventArgs.Empty);
        }

        private void Refresh()
        {
            // Only IsAuditLogAvailable is named here, because WPF already notifies bindings on the
            // dependency properties themselves.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsAuditLogAvailable)));
        }
    }
}
