/*
 * Code-behind for the help panel, which works against an IHelpPages bound through the HelpPages
 * dependency property. The back and button commands pass clicks on to that service. The open and
 * close buttons switch Minimized, and the hyperlink starts a process for the current page's Link.
 * The service must be bound before any command or link is used, because each one calls it without
 * a null check.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Commands;
using System.Diagnostics;

namespace Melvimex.Synctool.App.Help
{
    public partial class HelpPageViewer : UserControl
    {
        private DelegateCommand _helpPageBackCommand;
        /// <summary>
        /// Created on first access and then reused, so every binding gets the same command
        /// instance.
        /// </summary>
        public DelegateCommand BackCommand => _helpPageBackCommand ?? (_helpPageBackCommand = new DelegateCommand(HelpPageBack));
        private DelegateCommand<HelpButton> _helpPageButtonCommand;
        public DelegateCommand<HelpButton> ButtonCommand => _helpPageButtonCommand ?? (_helpPageButtonCommand = new DelegateCommand<HelpButton>(HelpPageButton));

        /// <summary>
        /// A dependency property, so XAML can bind the help service; the change callback does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty HelpPagesProperty = DependencyProperty.Register("HelpPages", typeof(IHelpPages), typeof(HelpPageViewer), new PropertyMetadata(defaultValue: null, propertyChangedCallback: HelpPagePropertyChanged));

        /// <summary>
        /// Defaults to false, so the panel starts expanded.
        /// </summary>
        public static readonly DependencyProperty MinimizedProperty = DependencyProperty.Register("Minimized", typeof(bool), typeof(HelpPageViewer), new PropertyMetadata(defaultValue: false, propertyChangedCallback: HelpPagePropertyChanged));

        public IHelpPages HelpPages { get { return (IHelpPages)GetValue(HelpPagesProperty); } set { SetValue(HelpPagesProperty, value); } }

        public bool Minimized { get { return (bool)GetValue(MinimizedProperty); } set { SetValue(MinimizedProperty, value); } }

        public HelpPageViewer()
        {
            InitializeComponent();
        }

        private static void HelpPagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            Minimized = true;
        }

        private void HelpPageBack()
        {
            HelpPages.OnPreviousClick();
        }

        private void HelpPageButton(HelpButton button)
        {
            HelpPages.OnButtonClick(button);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Marks the click handled so it does not travel on to other routed-event handlers.
            e.Handled = true;
            // CurrentPage must be non-null here, and its Link is passed as it stands to a new
            // process.
            Process.Start(new ProcessStartInfo(HelpPages.CurrentPage.Link));
        }

        private void Open_Button_Click(object sender, RoutedEventArgs e)
        {
            Minimized = false;
        }
    }
}
