using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using MaterialDesignThemes.Wpf;
using Melvimex.Internal.WPF.Dialogs;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Custom
{
    /// <summary>
    /// A ContentControl wrapper for the <see cref="Window"/> class.
    /// Collections all elements which are in the ControlTemplate from a standard Window with a
    /// Heading and a few Dependency Properties for the Button.
    /// </summary>
    [TemplatePart(
        Name = "PART_Close_Button",
        Type = typeof(PackIcon))]
    [TemplatePart(
        Name = "PART_Primary_Button",
        Type = typeof(System.Windows.Controls.Button))]
    [TemplatePart(
        Name = "PART_Secondary_Button",
        Type = typeof(System.Windows.Controls.Button))]
    [TemplatePart(
        Name = "PART_Title_Bar",
        Type = typeof(Grid))]
    [TemplatePart(
        Name = "PART_BottomRightSizeGrip",
        Type = typeof(System.Windows.Shapes.Rectangle))]
    [TemplatePart(
        Name = "PART_Read_More",
        Type = typeof(Hyperlink))]
    [System.Windows.Markup.ContentProperty("Content")]
    public class MelvimexDialogBase : MelvimexWindowBase
    {
        public static readonly DependencyProperty BorderExtraMarginProperty = DependencyProperty.Register(
            nameof(BorderExtraMargin),
            typeof(Thickness),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(new Thickness(10))
        );

        public static readonly DependencyProperty BorderShadowVisibilityProperty = DependencyProperty.Register(
            nameof(BorderShadowVisibility),
            typeof(Visibility),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(Visibility.Visible)
        );

        public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register(
            nameof(ContentMargin),
            typeof(Thickness),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(new Thickness(20))
        );

        public static readonly DependencyProperty HeadingBackgroundProperty = DependencyProperty.Register(
            nameof(HeadingBackground),
            typeof(Brush),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(new SolidColorBrush(Common.Resources.WhiteColor))
        );

        public static readonly DependencyProperty HeadingColorProperty = DependencyProperty.Register(
            nameof(HeadingColor),
            typeof(Brush),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(new SolidColorBrush(Common.Resources.TextDefaultColor))
        );

        public static readonly DependencyProperty HeadingTextProperty = DependencyProperty.Register(
            nameof(HeadingText),
            typeof(object),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(string.Empty)
        );

        public static readonly DependencyProperty InfoIconColorProperty = DependencyProperty.Register(
            nameof(InfoIconColor),
            typeof(Brush),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(new SolidColorBrush(Common.Resources.PrimaryColor))
        );

        public static readonly DependencyProperty InfoLinkTextProperty = DependencyProperty.Register(
            nameof(InfoLinkText),
            typeof(string),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(string.Empty)
        );

        public static readonly DependencyProperty InfoLinkUrlProperty = DependencyProperty.Register(
            nameof(InfoLinkUrl),
            typeof(string),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(string.Empty)
        );

        public static readonly DependencyProperty MainContentBackgroundProperty = DependencyProperty.Register(
            nameof(MainContentBackground),
            typeof(Brush),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(new SolidColorBrush(Common.Resources.WhiteColor))
        );

        public static readonly DependencyProperty MarginOfHeaderGridProperty = DependencyProperty.Register(
           nameof(MarginOfHeaderGrid),
           typeof(Thickness),
           typeof(MelvimexDialogBase),
           new FrameworkPropertyMetadata(new Thickness(20))
        );

        public static readonly DependencyProperty OverlayProperty = DependencyProperty.Register(
            nameof(Overlay),
            typeof(FrameworkElement),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata()
        );

        public static readonly DependencyProperty PrimaryButtonIsEnabledProperty = DependencyProperty.Register(
            nameof(PrimaryButtonIsEnabled),
            typeof(bool),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(
                true,
                new PropertyChangedCallback(PrimaryButtonIsEnabledChanged)
            )
        );

        public static readonly DependencyProperty PrimaryButtonTextProperty = DependencyProperty.Register(
            nameof(PrimaryButtonText),
            typeof(string),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(string.Empty)
        );

        public static readonly DependencyProperty SecondaryButtonIsEnabledProperty = DependencyProperty.Register(
            nameof(SecondaryButtonIsEnabled),
            typeof(bool),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(
                true,
                new PropertyChangedCallback(SecondaryButtonIsEnabledChanged)
            )
        );

        public static readonly DependencyProperty SecondaryButtonTextProperty = DependencyProperty.Register(
            nameof(SecondaryButtonText),
            typeof(string),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(string.Empty)
        );

        public static readonly DependencyProperty ShowTitleInHeaderProperty = DependencyProperty.Register(
            nameof(ShowTitleInHeader),
            typeof(bool),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(true)
        );

        public static readonly DependencyProperty SubheadingTextProperty = DependencyProperty.Register(
            nameof(SubheadingText),
            typeof(object),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(string.Empty)
        );

        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(
            nameof(ToolTipText),
            typeof(string),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(string.Empty)
        );

        public static readonly DependencyProperty ToolTipHiddenProperty = DependencyProperty.Register(
            nameof(ToolTipHidden),
            typeof(bool),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(false)
        );

        public static readonly DependencyProperty UseTemplateButtonsProperty = DependencyProperty.Register(
            nameof(UseTemplateButtons),
            typeof(bool),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(true)
        );

        public static readonly DependencyProperty UseTemplateHeadingProperty = DependencyProperty.Register(
            nameof(UseTemplateHeading),
            typeof(bool),
            typeof(MelvimexDialogBase),
            new FrameworkPropertyMetadata(true)
        );

        private Button _closeButton;

        private Button _primaryButton;

        private Hyperlink _readMoreLink;

        private Window _replacement;

        private Rectangle _resizeGrip;

        private bool _resizeInProcess;

        private Button _secondaryButton;

        private Grid _titleBar;

        public MelvimexDialogBase(Window replacement) : this()
        {
            // The parameterless constructor has already run at this point. Anything it triggers
            // still sees _replacement as null, which SetFromOther tolerates; OnFirstShown copies
            // the values later.
            _replacement = replacement;

            // set owner from replacement
            if (_replacement != null)
            {
                // set by owner
                if (_replacement.Owner != null)
                {
                    // The replacement's owner is taken, not the replacement itself. WPF closes
                    // owned windows together with their owner, and the replacement is closed in
                    // OnFirstShown.
                    Owner = _replacement.Owner;
                }

                // set by handle
                else if (_replacement is MelvimexDialogBase
                    && (_replacement as MelvimexDialogBase).WindowOwnerHandle.HasValue)
                {
                    // Without a WPF owner, the native owner handle is carried over instead, so a
                    // chain of replacing dialogs keeps the same native owner.
                    WindowOwnerHandle = (_replacement as MelvimexDialogBase).WindowOwnerHandle;
                    // The helper is only needed to set this window's native owner; the instance is
                    // not kept.
                    var windowHandleHelper = new System.Windows.Interop.WindowInteropHelper(this)
                    {
                        Owner = WindowOwnerHandle.Value
                    };
                }
            }
        }

        public MelvimexDialogBase() : base(true)
        {
            // The frame with the PART_ elements that OnApplyTemplate looks for.
            Template = (ControlTemplate)((ResourceDictionary)Application.LoadComponent(
                new Uri("/Melvimex.OfficePlugin;component/013_melvimexinternal/wpf/custom/melvimexdialogbasetemplate.xaml", UriKind.Relative)))["MelvimexDialogBaseTemplate"];
            Activate();
            // Initialized is raised from EndInit, so the size and position are copied there as
            // well as in OnFirstShown.
            Initialized += MelvimexDialogBase_Initialized;
        }

        /// <summary>
        /// Gets or sets the <see cref="Thickness"/> margin size of dialog box border.
        /// This property value is used to offset the showing of border shadow.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="Thickness"/> margin size for dialog box border.</value>
        public Thickness BorderExtraMargin
        {
            get => (Thickness)GetValue(BorderExtraMarginProperty);
            set => SetValue(BorderExtraMarginProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="Visibility"/> of the dialog box border shadows.
        ///
        /// Some of the older work stations throttle when shadows presented. This property
        /// should help to mitigate this issue.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="Visibility"/> of the border shadows.</value>
        public Visibility BorderShadowVisibility
        {
            get => (Visibility)GetValue(BorderShadowVisibilityProperty);
            set => SetValue(BorderShadowVisibilityProperty, value);
        }

        /// <summary>
        /// Gets or sets the content margin property.
        /// Setting this property will allow the user to specify the margins for the content displayed
        /// in dialog.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="Thickness"/> margin size for dialog box content.</value>
        public Thickness ContentMargin
        {
            get => (Thickness)GetValue(ContentMarginProperty);
            set => SetValue(ContentMarginProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> for the heading background.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="Brush"/> to use for the heading background.</value>
        public Brush HeadingBackground
        {
            get => (Brush)GetValue(HeadingBackgroundProperty);
            set => SetValue(HeadingBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> for the heading color.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="Brush"/> to use for the heading color.</value>
        public Brush HeadingColor
        {
            get => (Brush)GetValue(HeadingColorProperty);
            set => SetValue(HeadingColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the title/heading property.
        /// Setting this property will allow the user to specify the
        /// the heading displayed for the Window
        ///
        /// This is a dependency property.
        /// </summary>
        public object HeadingText
        {
            get => GetValue(HeadingTextProperty);
            set => SetValue(HeadingTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> for the info icon color.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="Brush"/> to use for the info icon color.</value>
        public Brush InfoIconColor
        {
            get => (Brush)GetValue(InfoIconColorProperty);
            set => SetValue(InfoIconColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the info label text that appreas under the title/heading.
        /// Setting this property will show a link with the given text which (when
        /// <see cref="InfoLinkUrl"/> property is set) will allow the user navigate
        /// to an article/website/resource specified by the <see cref="InfoLinkUrl"/> property.
        /// If the <see cref="InfoLinkUrl"/> property will not be set, this text would not
        /// be visible at all.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The text(read) string for the info link shown below main title/heading.</value>
        public string InfoLinkText
        {
            get => (string)GetValue(InfoLinkTextProperty);
            set => SetValue(InfoLinkTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the info link url address (HTTP/S) for the info link shown below
        /// title header.
        /// If this property is set, <see cref="InfoLinkText"/> property should be set as well.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The info link url destination address.</value>
        public string InfoLinkUrl
        {
            get => (string)GetValue(InfoLinkUrlProperty);
            set => SetValue(InfoLinkUrlProperty, value);
        }

        /// <summary>
        /// Gets or sets the main dialog area background <see cref="Brush"/>.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="Brush"/> to use for the dialog body background.</value>
        public Brush MainContentBackground
        {
            get => (Brush)GetValue(MainContentBackgroundProperty);
            set => SetValue(MainContentBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="Thickness"/> of the margin around the grid holding
        /// titles header.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="Thickness"/> used for the margin around titles/info grid.</value>
        public Thickness MarginOfHeaderGrid
        {
            get => (Thickness)GetValue(MarginOfHeaderGridProperty);
            set => SetValue(MarginOfHeaderGridProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="FrameworkElement"/> which
        /// may overlay the dialog box. This property can be used to
        /// extend the dialog box by using the <see cref="Overlay"/>
        /// FrameworkElement and defining its size relative to the dialog
        /// box thus being able to cover the previously mentioned dialog
        /// box.
        /// </summary>
        public FrameworkElement Overlay
        {
            get => (FrameworkElement)GetValue(OverlayProperty);
            set => SetValue(OverlayProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="bool"/> parameter indicating
        /// if the primary button is enabled.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value><see cref="bool"/> value indicating if the primary button is enabled.</value>
        public bool PrimaryButtonIsEnabled
        {
            get => (bool)GetValue(PrimaryButtonIsEnabledProperty);
            set => SetValue(PrimaryButtonIsEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets the string parameter specifying the text that will be shown
        /// on the primary dialog button.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="string"/> text of the primary button.</value>
        public string PrimaryButtonText
        {
            get => (string)GetValue(PrimaryButtonTextProperty);
            set => SetValue(PrimaryButtonTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="bool"/> parameter indicating
        /// if the secondary button is enabled.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="bool"/> indicating if the secondary button is enabled.</value>
        public bool SecondaryButtonIsEnabled
        {
            get => (bool)GetValue(SecondaryButtonIsEnabledProperty);
            set => SetValue(SecondaryButtonIsEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets the string parameter specifying the text that will be shown
        /// on the secondary dialog button.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The <see cref="string"/> text of the secondary button.</value>
        public string SecondaryButtonText
        {
            get => (string)GetValue(SecondaryButtonTextProperty);
            set => SetValue(SecondaryButtonTextProperty, value);
        }

        /// <summary>
        /// Gets or sets a boolean value indicating
        /// if the title of the window (dialog) should be show in header.
        /// Setting this property to true will result in showing the title
        /// in header. Se to false title will not be visible in header section.
        /// </summary>
        public bool ShowTitleInHeader
        {
            get => (bool)GetValue(ShowTitleInHeaderProperty);
            set => SetValue(ShowTitleInHeaderProperty, value);
        }

        /// <summary>
        /// Gets or sets the subheading/subtitle property.
        /// Setting this property will allow the user to specify the
        /// the subheading displayed for the Window
        ///
        /// This is a dependency property.
        /// </summary>
        public object SubheadingText
        {
            get => GetValue(SubheadingTextProperty);
            set => SetValue(SubheadingTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the text displayed for the tooltip. Usually this property is
        /// used when the dialog is hidden and the content of normal dialog is replaced
        /// by thw "waiting" presentation.
        ///
        /// This is a dependency property.
        /// </summary>
        /// <value>The text to display in the tooltip.</value>
        public string ToolTipText
        {
            get => (string)GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }

        /// <summary>
        /// Gets or sets a boolean value if the tool tip visibility is set to hidden.
        /// </summary>
        public bool ToolTipHidden
        {
            get => (bool)GetValue(ToolTipHiddenProperty);
            set => SetValue(ToolTipHiddenProperty, value);
        }

        public bool UseTemplateButtons
        {
            get => (bool)GetValue(UseTemplateButtonsProperty);
            set => SetValue(UseTemplateButtonsProperty, value);
        }

        public bool UseTemplateHeading
        {
            get => (bool)GetValue(UseTemplateHeadingProperty);
            set => SetValue(UseTemplateHeadingProperty, value);
        }

        /// <summary>
        /// This is read only when the replacement passed to the constructor has no WPF Owner. It is
        /// then copied from that dialog to the one replacing it.
        /// </summary>
        public IntPtr? WindowOwnerHandle { get; set; }

        /// <summary>
        /// Event handler raised when the primary button is clicked.
        /// </summary>
        public event EventHandler PrimaryButtonClicked;

        /// <summary>
        /// Event handler raised when the secondary button is clicked.
        /// </summary>
        public event EventHandler SecondaryButtonClicked;

        /// <summary>
        /// Overrides <see cref="Window.EndInit"/> function in its outer side.
        /// </summary>
        public override void EndInit()
        {
            // base.EndInit raises Initialized, so SetFromOther runs before the two assignments
            // below.
            base.EndInit();
            // EndInit runs after properties given in XAML have been applied. A Title or
            // ShowTitleInHeader set in markup is therefore replaced by these values; to keep them,
            // set them after initialization.
            ShowTitleInHeader = false;
            Title = ResourceProvider.GetString("melvimexDialogBaseDefaultWindow_Title");
        }

        /// <summary>
        /// Overrides the default behavior on additional OnApplyTemplate.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each part is unhooked before the template is searched again. Applying a new template
            // then neither leaves handlers on the old parts nor subscribes twice to the same part.
            if (_closeButton != null)
            {
                _closeButton.Click -= Close_Click;
            }

            // The as-cast yields null when a part is missing or of another type. Such a part is
            // skipped, and its feature is simply absent.
            _closeButton = Template.FindName("PART_Close_Button", this) as Button;
            if (_closeButton != null)
            {
                // IsCancel makes Escape click this button, so Escape also goes through
                // Close_Click.
                _closeButton.IsCancel = true;
                _closeButton.Click += Close_Click;
            }

            if (_primaryButton != null)
            {
                _primaryButton.Click -= primary_Button_Click;
            }

            _primaryButton = Template.FindName("PART_Primary_Button", this) as Button;
            if (_primaryButton != null)
            {
                _primaryButton.Click += primary_Button_Click;
                // The change callbacks only reach the button once it exists, so a value set before
                // the template was applied is pushed here.
                _primaryButton.IsEnabled = PrimaryButtonIsEnabled;
            }

            if (_secondaryButton != null)
            {
                _secondaryButton.Click -= secondary_Button_Click;
            }

            _secondaryButton = Template.FindName("PART_Secondary_Button", this) as Button;
            if (_secondaryButton != null)
            {
                _secondaryButton.Click += secondary_Button_Click;
                // This is the same as the primary button.
                _secondaryButton.IsEnabled = SecondaryButtonIsEnabled;
            }

            if (_titleBar != null)
            {
                _titleBar.MouseLeftButtonDown -= StatusBar_MouseLeftButtonDown;
            }

            _titleBar = Template.FindName("PART_Title_Bar", this) as Grid;
            if (_titleBar != null)
            {
                _titleBar.MouseLeftButtonDown += StatusBar_MouseLeftButtonDown;
            }

            // init resize grip
            if (_resizeGrip != null)
            {
                _resizeGrip.MouseLeftButtonDown -= Resize_Init;
                _resizeGrip.MouseLeftButtonUp -= Resize_End;
                _resizeGrip.MouseMove -= Resizeing_Form;
            }

            // The grip's name, not this part name, decides which edges move (see Resizeing_Form).
            _resizeGrip = Template.FindName("PART_BottomRightSizeGrip", this) as Rectangle;
            if (_resizeGrip != null)
            {
                _resizeGrip.MouseLeftButtonDown += Resize_Init;
                _resizeGrip.MouseLeftButtonUp += Resize_End;
                _resizeGrip.MouseMove += Resizeing_Form;
            }

            // init 'read more'
            if (_readMoreLink != null)
            {
                _readMoreLink.RequestNavigate -= ReadMore_Navigate;
            }

            _readMoreLink = Template.FindName("PART_Read_More", this) as Hyperlink;
            if (_readMoreLink != null)
            {
                _readMoreLink.RequestNavigate += ReadMore_Navigate;
            }
        }

        /// <summary>
        /// Shows the dialog modally and returns its result.
        /// </summary>
        /// <returns>The return value of the dialog (<see cref="Window.DialogResult"/>).</returns>
        public bool? ShowDialogAndClose()
        {
            // ShowDialog returns only after the window has closed, so the dialog is already closed
            // when the result comes back.
            return ShowDialog();
        }

        /// <summary>
        /// This method is executed whenever the Close Button is clicked and closes the window.
        /// </summary>
        /// <param name="sender">The close button or other object from the control. Can be null.</param>
        /// <param name="e">Routed event argument from the Click event.</param>
        protected virtual void Close_Click(object sender, RoutedEventArgs e)
        {
            // This is virtual so derived dialogs can change what both the close button and Escape
            // do.
            Close();
        }

        /// <summary>
        /// Overrides MelvimexWindowBase.OnFirstShown function triggered when the dialog is shown for the first time.
        /// </summary>
        protected override void OnFirstShown()
        {
            base.OnFirstShown();
            // This runs once. _replacement is cleared afterwards, so later calls neither copy
            // again nor close the replacement twice.
            if (_replacement != null)
            {
                // The values are copied again because the replacement may have moved or been
                // resized since initialization.
                SetFromOther();
                // The replacement is closed only after this dialog is on screen, so there is no
                // moment with neither window shown.
                _replacement.Close();
                _replacement = null;
            }
        }

        /// <summary>
        /// Brings the window to front in case the window has not been automatically sorted to front.
        ///
        /// Optionally can set the modal window on top of other window in current process.
        /// </summary>
        /// <param name="isTopWindow">A boolean parameter specifying if this modal window should be set
        /// as a modal window on top of other windows.</param>
        protected void BringToFront(bool isTopWindow = false)
        {
            Activate();
            Focus();
            // Calling with the default also clears Topmost, undoing an earlier call with true.
            Topmost = isTopWindow;
        }

        /// <summary>
        /// Centers the window on screen in case it could not be centered automatically.
        /// </summary>
        protected void BringToCenter()
        {
            // WPF applies WindowStartupLocation only when the window is first shown. Calling this
            // afterwards does not move the window.
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private static void PrimaryButtonIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as MelvimexDialogBase;
            // While the dialog itself is disabled, a new value is not pushed to the button. The
            // button keeps its state until the next change or the next template application.
            if (control is null || control?.IsEnabled != true || control._primaryButton is null)
            {
                return;
            }

            if (e.NewValue is bool isButtonEnabled)
            {
                control._primaryButton.IsEnabled = isButtonEnabled;
            }
        }

        private static void SecondaryButtonIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as MelvimexDialogBase;
            // This follows the same rules as the primary button callback.
            if (control is null || control?.IsEnabled != true || control._secondaryButton is null)
            {
                return;
            }

            if (e.NewValue is bool isButtonEnabled)
            {
                control._secondaryButton.IsEnabled = isButtonEnabled;
            }
        }

        private void primary_Button_Click(object sender, RoutedEventArgs e)
        {
            PrimaryButtonClicked?.Invoke(this, new EventArgs());
        }

        private void ReadMore_Navigate(object sender, RequestNavigateEventArgs e)
        {
            // A navigation without a target is ignored.
            if (e?.Uri != null && !string.IsNullOrWhiteSpace(e.Uri.ToString()))
            {
                // On .NET Framework, Process.Start(string) goes through the shell, so a web
                // address opens in the default browser. The returned process is not used.
                _ = System.Diagnostics.Process.Start(e.Uri.ToString());
            }
        }

        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            var resizeGrip = sender as Rectangle;
            if (resizeGrip is null)
            {
                return;
            }

            _resizeInProcess = false;
            // Without releasing capture, the grip would keep receiving all mouse input after the
            // drag.
            resizeGrip.ReleaseMouseCapture();
        }

        private void Resize_Init(object sender, MouseButtonEventArgs e)
        {
            var resizeGrip = sender as Rectangle;
            if (resizeGrip is null)
            {
                return;
            }

            _resizeInProcess = true;
            // Capturing the mouse keeps MouseMove and MouseLeftButtonUp coming to the grip while
            // the cursor is outside it, which is the usual case when enlarging.
            resizeGrip.CaptureMouse();
        }

        private void Resizeing_Form(object sender, MouseEventArgs e)
        {
            // MouseMove also arrives while merely hovering. Only moves between Resize_Init and
            // Resize_End resize the window.
            if (!_resizeInProcess)
            {
                return;
            }

            Window mainWindow = this;
            var resizeGrip = sender as Rectangle;
            if (resizeGrip is null)
            {
                return;
            }

            // Coordinates are relative to this window, so the right and bottom positions map
            // directly to Width and Height.
            var mouseX = e.GetPosition(mainWindow).X;
            var mouseY = e.GetPosition(mainWindow).Y;
            resizeGrip.CaptureMouse();
            // Edges are chosen by case-insensitive substrings of the grip's name.
            // "PART_BottomRightSizeGrip" matches both "right" and "bottom". A name holding "left"
            // or "top" moves the window as well as resizing it.
            if (resizeGrip.Name.IndexOf("right", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // The 5 puts the edge just beyond the cursor. A cursor at X = 395 gives Width 400.
                mouseX += 5;
                if (mouseX > 0)
                {
                    // Width is only set while positive. A cursor dragged past the opposite edge
                    // leaves the size unchanged.
                    mainWindow.Width = mouseX;
                }
            }

            if (resizeGrip.Name.IndexOf("left", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                mouseX -= 5;
                // Dragging outward makes mouseX negative. A cursor at X = -20 gives -25, so Left
                // moves 25 to the left and Width grows from 400 to 425.
                mainWindow.Left += mouseX; // <-- if we are resizing left, this is how the window moves
                mouseX = mainWindow.Width - mouseX;

                // only change the size when it stays positive
                if (mouseX > 0)
                {
                    mainWindow.Width = mouseX;
                }
            }

            if (resizeGrip.Name.IndexOf("bottom", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                mouseY += 5;
                if (mouseY > 0)
                {
                    mainWindow.Height = mouseY;
                }
            }

            if (resizeGrip.Name.IndexOf("top", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                mouseY -= 5;
                // This is the same as the left edge, on the vertical axis.
                mainWindow.Top += mouseY; // <-- if we are resizing top, this is how the window moves
                mouseY = mainWindow.Height - mouseY;

                // only change the size when it stays positive
                if (mouseY > 0)
                {
                    mainWindow.Height = mouseY;
                }
            }
        }

        private void secondary_Button_Click(object sender, RoutedEventArgs e)
        {
            SecondaryButtonClicked?.Invoke(this, new EventArgs());
        }

        private void SetFromOther()
        {
            // This is null when no replacement was given and after OnFirstShown. In both cases the
            // current size and position are kept.
            if (_replacement != null)
            {
                Width = _replacement.Width;
                Height = _replacement.Height;
                Left = _replacement.Left;
                Top = _replacement.Top;
            }
        }

        private void StatusBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be pressed. This handler only runs on
            // left-button-down, which meets that condition.
            DragMove();
        }

        private void MelvimexDialogBase_Initialized(object sender, EventArgs e)
        {
            SetFromOther();
        }
    }
}
