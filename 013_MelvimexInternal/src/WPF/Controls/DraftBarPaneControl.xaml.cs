/*
 * A WPF pane that shows the state of one draft message. It keeps a draft wrapper and a readiness
 * flag, takes the message through SetMessage, and routes XAML clicks and keys to the UI
 * controller, session manager, webapp launcher and analytics logger. It also plays a looping cloud
 * animation on the CloudSky canvas, which is rebuilt whenever that canvas is shown, hidden or
 * resized. It reports MainGrid's height in device pixels through HeightChanged and adjusts its
 * popups so they do not reopen at once and are placed in a custom way. In the constructor, the
 * popup and canvas wiring has to come after InitializeComponent, because the named elements are
 * only assigned there.
 */
#pragma warning disable CA1416
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Melvimex.Accounts;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Common;
using Melvimex.Core.Analytics.Creator;
using Melvimex.Core.Config;
using Melvimex.Core.Time.Extensions;
using Melvimex.Internal.Analytics.Tracking;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Network.Model;
using Melvimex.Internal.Utils;
using Melvimex.Internal.Webapp;
using Melvimex.Internal.WPF.Wrappers;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Melvimex.Internal.WPF.Controls
{
    public partial class DraftBarPaneControl : ContentHostedControl
    {
        #region Properties

        /// <summary>
        /// Created in the constructor on this control's Dispatcher and exposed read-only through
        /// Draft; every handler reaches the current message through it.
        /// </summary>
        readonly MelvimexDraftWrapper _draft;
        /// <summary>
        /// Starts false and is set to true by SetMessage once a non-null message arrives; nothing
        /// here sets it back to false.
        /// </summary>
        readonly NotifyWrapper<bool> _ready;

        /// <summary>
        /// Converts MainGrid's size from device-independent units to device pixels through
        /// GetElementPixelSize, so at 150% display scaling a 120-unit-high grid reports 180.
        /// </summary>
        public double ActualInnerHeight => GetElementPixelSize(MainGrid, new Size(MainGrid.ActualWidth, MainGrid.ActualHeight)).Height;
        public MelvimexDraftWrapper? Draft => _draft;
        /// <summary>
        /// Falls back to false when MelvimexCore.Get returns no MelvimexMain instance.
        /// </summary>
        public bool IsTestVersion => MelvimexCore.Get<MelvimexMain>()?.IsTestVersion ?? false;
        public NotifyWrapper<bool> Ready => _ready;
        public string? TestVersionMessage => MelvimexCore.Get<MelvimexMain>()?.TestVersionMessage;
        public string MelvimexAttachmentTooltipText
        {
            get
            {
                // Refreshes the attachment capability before reading it, so each read of the
                // tooltip reflects the draft's current state.
                Draft?.UpdateCanAddAttachmentViaMelvimex();

                // A missing Draft and a false flag both select the disabled tooltip text.
                if (!(Draft?.CanAddAttachmentViaMelvimex ?? false))
                {
                    return Localization.Provider.ResourceProvider.GetString("melvimexDraftPaneAttachmentsDisabledForRely_Tooltip", true, "");
                }

                return Localization.Provider.ResourceProvider.GetString("melvimexDraftPaneAttachments_Tooltip", true, "");
            }
        }

        public NetworkState? NetworkState
        {
            get => (NetworkState?)GetValue(NetworkStateProperty);
            set => SetValue(NetworkStateProperty, value);
        }

        #endregion Properties

        #region Dependency properties

        // Using a DependencyProperty as the backing store for NetworkState.  This enables animation, styling,
        // binding, etc...
        public static readonly DependencyProperty NetworkStateProperty = DependencyProperty.Register("NetworkState", typeof(NetworkState), typeof(DraftBarPaneControl), new PropertyMetadata());

        #endregion Dependency properties

        #region Events

        /// <summary>
        /// Raised from MainGrid_SizeChanged; the argument is ActualInnerHeight, in device pixels
        /// rather than WPF units.
        /// </summary>
        public event EventHandler<double>? HeightChanged;

        #endregion Events

        #region Private fields

        /// <summary>
        /// Three path geometries that AddCloud parses on every call; the cloud index passed in must
        /// point at one of these three entries.
        /// </summary>
        readonly List<string> _cloudData = new List<string>()
        {
            "F1 M 32.700,1.200 C 32.700,6.200 28.600,10.300 23.600,10.300 C 21.400,10.300 19.300,9.500 17.700,8.200 C 16.200,12.600 12.100,15.700 7.200,15.700 C 7.000,15.700 6.900,15.700 6.700,15.700 C 5.800,19.100 2.700,21.500 -1.000,21.500 C -4.200,21.500 -7.000,19.600 -8.300,16.800 C -9.300,17.300 -10.400,17.500 -11.500,17.500 C -15.200,17.500 -18.300,14.800 -18.800,11.300 C -20.100,12.000 -21.700,12.500 -23.300,12.500 C -28.500,12.500 -32.700,8.300 -32.700,3.100 C -32.700,-1.800 -28.900,-5.900 -24.100,-6.200 C -23.400,-14.800 -16.300,-21.500 -7.600,-21.500 C -1.900,-21.500 3.100,-18.700 6.100,-14.300 C 7.700,-15.500 9.600,-16.100 11.700,-16.100 C 14.400,-16.100 16.800,-15.000 18.500,-13.200 C 19.800,-14.500 21.500,-15.400 23.500,-15.400 C 27.300,-15.400 30.400,-12.300 30.400,-8.500 C 30.400,-7.400 30.200,-6.400 29.700,-5.500 C 31.500,-3.900 32.700,-1.500 32.700,1.200 Z",
           "F1 M 384.400,46.400 C 384.400,40.800 380.300,36.200 374.900,35.300 C 375.100,34.800 375.200,34.300 375.200,33.800 C 375.200,31.700 373.500,30.000 371.400,30.000 C 370.400,30.000 369.600,30.400 368.900,30.900 C 368.400,26.100 364.400,22.400 359.500,22.400 C 355.500,22.400 352.000,24.900 350.600,28.500 C 348.500,29.400 346.500,30.800 345.000,32.500 C 343.500,31.400 341.700,30.800 339.700,30.800 C 334.700,30.800 330.600,34.900 330.600,39.900 C 330.600,42.600 331.800,45.100 333.700,46.700 C 332.200,47.600 331.300,49.300 331.300,51.100 C 331.300,54.000 333.600,56.300 336.500,56.300 C 337.300,56.300 338.000,56.100 338.600,55.900 C 340.300,59.800 344.200,62.600 348.700,62.600 C 352.200,62.600 355.400,60.900 357.400,58.400 C 357.700,58.400 357.900,58.400 358.200,58.300 C 359.500,61.400 362.500,63.500 366.100,63.500 C 370.000,63.500 373.200,60.900 374.300,57.400 C 380.100,56.900 384.400,52.100 384.400,46.400 Z",
           "F1 M 499.700,30.500 C 497.600,24.500 491.800,20.200 484.900,20.200 C 482.100,20.200 479.500,20.900 477.200,22.200 C 476.400,21.900 475.600,21.700 474.700,21.700 C 471.100,21.700 468.200,24.300 467.700,27.800 C 464.400,29.300 462.100,32.600 462.100,36.500 C 462.100,41.700 466.400,46.000 471.600,46.000 C 472.300,46.000 473.000,45.900 473.700,45.800 C 476.500,48.700 480.500,50.500 484.900,50.500 C 489.900,50.500 494.300,48.200 497.200,44.700 C 497.500,44.700 497.800,44.800 498.100,44.800 C 502.100,44.800 505.300,41.600 505.300,37.600 C 505.300,34.100 502.900,31.300 499.700,30.500 Z"
        };

        #endregion Private fields

        #region Constructors

        public DraftBarPaneControl()
        {
            try
            {
                // DraftBarPaneControl_Loaded calls Rendered on a message that was set before the
                // control finished loading.
                Loaded += DraftBarPaneControl_Loaded;

                _draft = new MelvimexDraftWrapper(Dispatcher);
                _ready = new NotifyWrapper<bool>(false, Dispatcher, null);

                // Seeds the dependency property from the registered service; it stays null if none
                // is registered.
                NetworkState = MelvimexCore.Get<NetworkState>();

                // Important: This function initialize all components in the .xaml-file
                InitializeComponent();

                // Each popup and its toggle get their own close timestamp, so one popup's closing
                // never blocks another toggle.
                NiceClosePopupMode(AttachmentPopup, AttachmentButton);
                NiceClosePopupMode(ContactPopup, ContactButton);
                NiceClosePopupMode(ViolationPopup, ViolationButton);

                // Only the contact and attachment popups use the custom two-position placement;
                // ViolationPopup keeps whatever placement its markup sets.
                ContactPopup.CustomPopupPlacementCallback = CustomPopupPlacementCallback;
                AttachmentPopup.CustomPopupPlacementCallback = CustomPopupPlacementCallback;

                // Cloud positions and animation end points depend on the canvas's ActualWidth, so
                // the clouds are rebuilt on every visibility or size change.
                CloudSky.IsVisibleChanged += CloudSky_IsVisibleChanged;
                CloudSky.SizeChanged += CloudSky_SizeChanged;

                // PreviewKeyDown tunnels, so HandleKeyDown sees a key before the focused child
                // element does.
                PreviewKeyDown += HandleKeyDown;
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so construction never throws; every step
                // after the one that failed is skipped.
                MelvimexCore.Get<Common.Interfaces.ILogger>()?.LogException(exception);
            }
        }

        #endregion Constructors

        #region Events-exposes

        public void ProtectionSettings_Click(object sender, RoutedEventArgs e)
        {
            // Opens the full security-rights view for the message currently held by the draft
            // wrapper.
            CallWrapper.WrapCall(() => _melvimexUIController.ShowCompleteSecurityRights(Draft.Message));
        }

        #endregion Events-exposes

        #region Functions exposures

        public void SetMessage(IMelvimexMessageOutlookEmail? message)
        {
            // A null message is ignored, so the previous message and the Ready value stay as they
            // were.
            if (message == null)
            {
                return;
            }

            Draft.Message = message;

            Ready.Value = true;

            // Rendered is deferred to the UI thread and runs only if the control is already
            // loaded; otherwise the Loaded handler calls it later.
            OnUIThread(() =>
            {
                if (IsLoaded && message != null)
                {
                    message.Rendered();
                }
            });
        }

        #endregion Functions exposures

        #region Click / MouseClick events called from XAML

        void Account_Settings_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Opens the settings dialog for the account that owns the current draft message.
                _melvimexUIController.ShowUserSettingsDialog(Draft.Message.Account);
            });
        }

        void AttachmentButton_Clicked(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Clicking the attachment toggle moves keyboard focus to AddFileButton.
                AddFileButton.Focus();
            });
        }

        void ContactButton_Clicked(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Clicking the contact toggle moves keyboard focus into the address-book search
                // box.
                SearchBox.Focus();
            });
        }

        void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes only one popup per press, the attachment popup first, and returns
            // focus to the toggle that opened it.
            if (e.Key == Key.Escape)
            {
                if (AttachmentPopup.IsOpen)
                {
                    AttachmentPopup.IsOpen = false;
                    AttachmentButton.Focus();
                }
                else if (ContactPopup.IsOpen)
                {
                    ContactPopup.IsOpen = false;
                    ContactButton.Focus();
                }
            }

            // Enter or Space on the focused AddressBook element opens the shared address book with
            // the current search text; the key is not marked handled.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if (AddressBook.IsFocused)
                {
                    _melvimexUIController.ShowSharedAddressBook(Draft.Message.Account, Draft.Message, SearchBox.Text);
                }
            }
        }

        void Add_File_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Does nothing when no message is attached or when the dialog returns null or an
                // empty selection.
                if (Draft.Message != null)
                {
                    var paths = _melvimexUIController.ShowSelectFilesToAttachDialog();

                    if (paths?.Any() ?? false)
                    {
                        Draft.Message.MessageFiles.AddFilesByPath(paths, true, false);
                    }
                }
            });
        }

        void Add_Folder_Click(object sender, RoutedEventArgs e)
        {
            // Every chosen path must be an existing directory, or nothing is added. If any folder
            // fails FolderContainsToMuchCharacters, an error box is shown and none of the folders
            // are added.
            CallWrapper.WrapCall<Task>(async () =>
            {
                if (Draft.Message != null)
                {
                    var paths = _melvimexUIController.ShowSelectFolderToAttachDialog(true);

                    if (paths?.Any() ?? false)
                    {
                        if (paths.All(f => Directory.Exists(f)))
                        {
                            if (paths.Any(f => GeneralUtils.FolderContainsToMuchCharacters(f)))
                            {
                                _ = MessageBox.Show(Localization.Provider.ResourceProvider.GetString("melvimexFolderPathToLongError_Text", true, ""), Localization.Provider.ResourceProvider.GetString("melvimexFolderPathToLongError_Caption", true, ""), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                Draft.Message.MessageFiles.AddFolder(paths);
                            }
                        }
                    }
                }
            });
        }

        void AddCloud(Canvas sky, Int32 cloud, Double x, Double y, Double size, Double opacity, Double duration)
        {
            // A cloud is one and a half times as wide as it is tall; a size of 40 gives a width of
            // 60.
            var cloudWidth = size * 3d / 2d;

            System.Windows.Shapes.Path sprite = new()
            {
                RenderTransform = new TranslateTransform(x, y),
                Data = Geometry.Parse(_cloudData[cloud]),
                Height = size,
                Stretch = Stretch.Uniform,
                Width = cloudWidth,
                Fill = new SolidColorBrush(Colors.White),
                Opacity = opacity
            };

            sky.Children.Add(sprite);

            // One cycle of constant speed: the cloud moves left from x until it is fully off the
            // left edge, jumps just past the right edge, then glides back to x. Example: canvas
            // 300 wide, x 90, width 60 gives a fraction of 150/420, about 0.357. With 7000 ms, the
            // cloud reaches -60 at about 2500 ms, jumps to 360, and is back at 90 at 7000 ms. Both
            // legs move 420 units per full cycle.
            var animationStart = -cloudWidth;
            var animationPercent = (x + cloudWidth) / (sky.ActualWidth + 2d * cloudWidth);
            var animationEnd = sky.ActualWidth + cloudWidth;

            DoubleAnimationUsingKeyFrames animation = new()
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(duration)),
                RepeatBehavior = RepeatBehavior.Forever,
                AutoReverse = false
            };

            animation.KeyFrames.Add(new LinearDoubleKeyFrame(x, KeyTime.FromPercent(0)));
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(animationStart, KeyTime.FromPercent(animationPercent)));
            // The discrete key frame 0.001 later makes the wrap an instant jump while the cloud is
            // off screen, instead of a visible slide across the canvas.
            animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(animationEnd, KeyTime.FromPercent(animationPercent + 0.001)));
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(x, KeyTime.FromPercent(1)));

            // Only X is animated; the Y offset from the transform stays fixed for the cloud's
            // lifetime.
            sprite.RenderTransform.BeginAnimation(TranslateTransform.XProperty, animation);
        }

        void AddMultipleClouds(Canvas sky, Int32 count, Double opacity, Double duration)
        {
            var rng = TimeSpanExtensions.RandomNumberGenerator;
            // The canvas width is split into count equal slots, and each cloud starts inside the
            // first half of its slot. A count of 0 adds no clouds.
            var delta = sky.ActualWidth / count;

            for (var i = 0; i < count; i++)
            {
                // x = i·delta + r·delta/2 with r from NextDouble, so for width 300 and count 5,
                // delta is 60 and cloud 2 starts at 120 plus r·30. The Y offset is -10 + 25r and
                // the height is 25 + 25r, each with its own draw.
                AddCloud(sky, rng.NextInteger(3), i * delta + rng.NextDouble() * delta / 2d, -10d + 25d * rng.NextDouble(), 25d + 25d * rng.NextDouble(), opacity, duration);
            }
        }

        void AddressBookClicked(object sender, MouseButtonEventArgs e)
        {
            _melvimexUIController.ShowSharedAddressBook(Draft.Message.Account, Draft.Message, SearchBox.Text);
        }

        void Button_Complete_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Opens profile editing through the webapp launcher; a null account is passed on
                // when no message is attached.
                MelvimexCore.Get<WebappLauncher>().OpenEditProfile(Draft.Message?.Account);
            });
        }

        void Button_Login_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // The explicit-logout flag is cleared for the account before interactive sign-in
                // starts; the sign-in task is discarded and not awaited.
                if (Draft.Message?.Account != null)
                {
                    MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(Draft.Message.Account, false);
                    _ = MelvimexCore.Get<ISessionManager>().SignInWithInteraction(Draft.Message.Account, true);
                }
            });
        }

        void CloudSky_IsVisibleChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                ResetClouds();
            });
        }

        void CloudSky_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                ResetClouds();
            });
        }

        void CollapseToggle_Click(object sender, RoutedEventArgs e)
        {
            // Collapsing the pane unchecks the violation toggle, which closes its popup if the
            // toggle drives it.
            CallWrapper.WrapCall(() => ViolationButton.IsChecked = false);
        }


        void Docked_PinToggle_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Undoes PinToggle_Click: the violation toggle becomes usable again and the docked
                // actions are hidden.
                ViolationButton.IsChecked = false;
                ViolationButton.IsEnabled = true;
                DockedActions.Visibility = Visibility.Collapsed;
            });
        }

        void DraftBarPaneControl_Loaded(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Covers the case where SetMessage ran before the control was loaded.
                Draft.Message?.Rendered();

            });
        }

        void Enable_ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Marking the event handled stops the click from bubbling to the toggle's
                // containers.
                e.Handled = true;

                // Differs from Enable_Button_Click only in the second SetMonitoring argument, true
                // here and false there.
                Draft.Message.SetMonitoring(true, true);
            });
        }

        void Enable_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                Draft.Message.SetMonitoring(true, false);
            });
        }

        private void ExpirationButton_Click(object sender, RoutedEventArgs e)
        {
            // Hands the whole draft wrapper, not just the message, to the expiration dialog.
            _melvimexUIController.ShowMessageExpirationDialog(Draft);
        }

        Size GetElementPixelSize(UIElement element, System.Windows.Size from)
        {
            return CallWrapper.WrapCall(() =>
            {
                Matrix transformToDevice;
                // An element not yet connected to a presentation source has no composition target,
                // so a temporary HwndSource is created, used to read the transform, and disposed.
                var source = PresentationSource.FromVisual(element);

                if (source != null)
                {
                    transformToDevice = source.CompositionTarget.TransformToDevice;
                }
                else
                {
                    using var presentationSource = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters());
                    transformToDevice = presentationSource.CompositionTarget.TransformToDevice;
                }

                // Transforming a Vector applies only scale, not translation, so the result is a
                // pure size in pixels.
                return (Size)transformToDevice.Transform((Vector)from);
            });
        }

        void HumanErrorDetectionArea_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the dialog only when more than one action exists; the single-action case is
            // handled in PackIcon_PreviewMouseUp.
            if (Draft?.Message?.HumanErrorDetection?.MelvimexHumanErrorActions?.Count > 1)
            {
                _melvimexUIController.ShowHumanErrorActionsDialog(Draft.Message);
            }
        }

        void InputIntoAddressBookSearchBox(object sender, TextChangedEventArgs e)
        {
            // Any non-blank input opens the address book with that text and then clears the box.
            // Clearing fires this handler again, but the empty text stops it there.
            if (!string.IsNullOrWhiteSpace(SearchBox.Text))
            {
                _melvimexUIController.ShowSharedAddressBook(Draft.Message.Account, Draft.Message, SearchBox.Text);
                SearchBox.Text = string.Empty;
            }
        }

        void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Forwards MainGrid's new height in device pixels to HeightChanged subscribers.
                HeightChanged?.Invoke(this, ActualInnerHeight);
            });
        }

        /// <summary>
        /// By default the WPF is not opening a popup zook at the elapsed time passed since the popup is closed.
        /// Therefore the popup is immediately opend when clicked on the open button (because elapsed time is 0ms).
        /// This function changes the default behavior. Now is looks at the elapsed time, so when a popup is closed and opened again within 250ms the popup will not be opened.
        /// </summary>
        void NiceClosePopupMode(Popup popup, ToggleButton button)
        {
            // The timestamp starts at construction time, so a check within 250 ms of
            // NiceClosePopupMode being called is also rejected; HasValue is always true.
            DateTime? popupClosed = DateTime.Now;

            popup.Closed += (sender, e) =>
            {
                popupClosed = DateTime.Now;
            };

            button.Checked += (sender, e) =>
            {
                // Closed at t: a check at t+100 ms is undone at once, while a check at t+300 ms
                // opens the popup normally.
                if (popupClosed.HasValue && DateTime.Now.Subtract(popupClosed.Value).TotalMilliseconds < 250 && button.IsChecked == true)
                {
                    button.IsChecked = false;
                }
            };
        }

        void PackIcon_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // With exactly one action, FirstOrDefault calls Ignore on it as its predicate, and the
            // envelope is then revalidated. With several actions, the dialog lets the user choose.
            if (Draft?.Message?.HumanErrorDetection?.MelvimexHumanErrorActions?.Count == 1)
            {
                _ = Draft?.Message?.HumanErrorDetection?.MelvimexHumanErrorActions?.FirstOrDefault(c => c.Ignore());
                Draft?.Message?.Validation?.RevalidateEnvelope();
            }
            else if (Draft?.Message?.HumanErrorDetection?.MelvimexHumanErrorActions?.Count > 1)
            {
                _melvimexUIController.ShowHumanErrorActionsDialog(Draft.Message);
            }
        }

        void PinToggle_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // Pinning docks the actions: the violation toggle is unchecked and disabled while
                // DockedActions is shown; Docked_PinToggle_Click reverses this.
                ViolationButton.IsChecked = false;
                ViolationButton.IsEnabled = false;
                DockedActions.Visibility = Visibility.Visible;
            });
        }

        void ResetClouds()
        {
            // Drops every existing sprite and its animation before any new clouds are built.
            CloudSky.Children.Clear();

            if (CloudSky.IsVisible)
            {
                // Three layers totalling 21 clouds: 5 at 0.3 opacity over 7 s, 7 at 0.15 over 10
                // s, and 9 at 0.05 over 13 s, so the fainter layers move more slowly.
                AddMultipleClouds(CloudSky, 5, 0.3, 7000);
                AddMultipleClouds(CloudSky, 7, 0.15, 10000);
                AddMultipleClouds(CloudSky, 9, 0.05, 13000);
            }
            else
            {
                CloudSky.Children.Clear();
            }
        }

        void ToggleMelvimexSign_Click(object sender, RoutedEventArgs e)
        {
            // The button's Uid serves as the tracking id and is logged before the pane toggles.
            LogMelvimexSignButtonClick((sender as Button)?.Uid);

            _melvimexUIController.ToggleMelvimexSignPane();

            // Opening the sign pane also switches sending through Melvimex on if it was off, but
            // never turns it off.
            if (Draft?.Message?.SendWithMelvimex == false)
            {
                Draft.Message.ToggleMelvimex(true);
            }
        }

        private void LogMelvimexSignButtonClick(string? buttonId)
        {
            // A sender that is not a Button, or has no Uid, skips analytics entirely.
            if (buttonId == null)
            {
                return;
            }

            var buttonClicked = EventCreator.CreateButtonClickedEvent(buttonId, UserControlTrackingWrapper.GetTrackingData(buttonId).ControlName);

            // Only the screen, delegation and instance contexts are filled; the conversation and
            // draft contexts are left null.
            var context = new ContextButtonClicked
            {
                ZofpScreenContextClient = ContextCreator.CreateZofpScreenContext(UserControlTrackingWrapper.GetTrackingData(buttonId).ScreenId, UserControlTrackingWrapper.GetTrackingData(buttonId).ScreenName),
                ConversationContext = null,
                DelegationContext = ContextCreator.CreateDelegationContext(Draft?.Message?.Account),
                ZofpDraftContextClient = null,
                ZofpInstanceContextClient = ContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId)
            };

            MelvimexCore.Get<Melvimex.Extensions.Analytics.IAnalyticsLogger>()?.LogAnalyticsEventInQueue(buttonClicked, buttonClicked.GetSchema(), context, Draft?.Message?.Account?.AccountId);
        }

        #endregion Click / MouseClick events called from XAML

        #region Private methods

        CustomPopupPlacement[] CustomPopupPlacementCallback(
            Size popupSize,
            Size targetSize,
            Point offset)
        {
            // The x offset puts the popup's right edge 52 units right of the target's right edge;
            // for a popup 300 wide and a target 40 wide, x is -208. A opens below the target with
            // a 1-unit overlap and B opens above it. WPF tries them in order and uses the first
            // that fits on screen.
            var placementA = new CustomPopupPlacement(new Point(-(popupSize.Width - targetSize.Width - 52), targetSize.Height - 1), PopupPrimaryAxis.Horizontal);
            var placementB = new CustomPopupPlacement(new Point(-(popupSize.Width - targetSize.Width - 52), -popupSize.Height), PopupPrimaryAxis.Horizontal);
            return new CustomPopupPlacement[] { placementA, placementB };
        }

        #endregion Private methods
    }
}
