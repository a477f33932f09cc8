/*
 * Shows a document's recipients and lets the user reorder them by dragging when the owning
 * document has signing order enabled. The bound ObservableCollection is tracked, so added or
 * removed recipients are forwarded as RecipientCollectionChanged and the info box visibility is
 * checked again. On each render the control finds its DocumentControl ancestor, subscribes to that
 * document's property changes and reads IsSigningOrderEnabled to turn dragging and the hover
 * cursor on or off. A drag shows a borderless, topmost ghost window that follows the cursor, and a
 * drop moves the dragged recipient to the target's position and adjusts its signing order.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

using Point = System.Windows.Point;
using Path = System.IO.Path;
using Melvimex.Sign.Presentation.Event;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Presentation.Component
{
    /// <summary>
    /// Interaction logic for RecipientListControl.xaml
    /// </summary>
    public partial class RecipientListControl : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty RecipientsProperty =
            DependencyProperty.Register(
                "Recipients",
                typeof(ObservableCollection<RecipientViewModel>),
                typeof(RecipientListControl),
                new PropertyMetadata(default(ObservableCollection<RecipientViewModel>), OnRecipientsChanged));

        public static readonly DependencyProperty ReadModeProperty =
            DependencyProperty.Register(
                "ReadMode",
                typeof(bool),
                typeof(RecipientListControl),
                new PropertyMetadata(false, OnReadModeChanged));

        public static readonly DependencyProperty DragDropMouseOverCursorProperty =
            DependencyProperty.Register(
                "DragDropMouseOverCursor",
                typeof(Cursor),
                typeof(RecipientListControl),
                new PropertyMetadata());

        /// <summary>
        /// The ghost window exists only while a drag is in progress; CreateDragDropWindow creates
        /// it, and it is closed and cleared when DoDragDrop returns.
        /// </summary>
        private Window _dragdropWindow = null;
        /// <summary>
        /// Cached DocumentControl ancestor, filled on the first access to DocumentControlParent.
        /// </summary>
        private DocumentControl _parent;
        /// <summary>
        /// Captured once in the constructor and used to turn cursor pixels into device-independent
        /// units.
        /// </summary>
        private readonly DpiScale _dpiScale;
        /// <summary>
        /// Mirrors the document's IsSigningOrderEnabled; while false, mouse down and drop return at
        /// once.
        /// </summary>
        private bool IsDragDropEnabled = false;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<RecipientAwareEventArgs> RecipientTypeChanged;
        public event EventHandler<NotifyCollectionChangedEventArgs> RecipientCollectionChanged;

        public ObservableCollection<RecipientViewModel> Recipients
        {
            get => (ObservableCollection<RecipientViewModel>)GetValue(RecipientsProperty);
            set => SetValue(RecipientsProperty, value);
        }

        public bool ReadMode
        {
            get => (bool)GetValue(ReadModeProperty);
            set => SetValue(ReadModeProperty, value);
        }

        public Cursor DragDropMouseOverCursor
        {
            get => (Cursor)GetValue(DragDropMouseOverCursorProperty);

            set => SetValue(DragDropMouseOverCursorProperty, value);
        }

        public Visibility InfoBoxVisibility
        {
            // Collapsed in read mode or when there are two or more recipients. Visible otherwise,
            // including when Recipients is null, since a null count never compares greater than 1.
            get => ReadMode ? Visibility.Collapsed : Recipients?.Count > 1 ? Visibility.Collapsed : Visibility.Visible;
        }

        private DocumentControl DocumentControlParent
        {
            get
            {
                // Walks the logical Parent chain upward and stores the first DocumentControl
                // found; once _parent is set, later calls skip the loop and return the cached
                // value.
                var parent = this.Parent;

                while (this._parent == null)
                {
                    if (parent is DocumentControl)
                    {
                        this._parent = parent as DocumentControl;
                        break;
                    }
                    parent = ((FrameworkElement)parent).Parent;
                }

                return this._parent;
            }
        }

        public RecipientListControl()
        {
            InitializeComponent();
            _dpiScale = VisualTreeHelper.GetDpi(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // OnRender can run many times, so the handler is removed before it is added, which
            // keeps a single subscription. The direct call then applies the document's current
            // setting without waiting for a change.
            DocumentControlParent.Document.PropertyChanged -= OnDocumentPropertyChanged;
            DocumentControlParent.Document.PropertyChanged += OnDocumentPropertyChanged;
            OnDocumentPropertyChanged(DocumentControlParent.Document, new PropertyChangedEventArgs("IsSigningOrderEnabled"));
        }

        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other document properties are ignored; only IsSigningOrderEnabled switches the
            // cursor and the drag state.
            if (e.PropertyName == "IsSigningOrderEnabled")
            {
                if (((DocumentViewModel)sender).IsSigningOrderEnabled)
                {
                    this.DragDropMouseOverCursor = Cursors.Hand;
                    this.IsDragDropEnabled = true;
                }
                else
                {
                    this.DragDropMouseOverCursor = Cursors.Arrow;
                    this.IsDragDropEnabled = false;
                }
            }
        }

        private static void OnReadModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var referrer = d as RecipientListControl;

            if (referrer == null)
                return;

            referrer.Refresh();
        }

        private static void OnRecipientsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var referrer = d as RecipientListControl;

            if (referrer == null)
                return;

            referrer.Refresh();

            // Unhooking the old collection and hooking the new one keeps notifications coming from
            // whichever collection is currently bound.
            if (e.OldValue is ObservableCollection<RecipientViewModel> oldcol)
                oldcol.CollectionChanged -= referrer.OnRecipientsCollectionChanged;

            if (!(e.NewValue is ObservableCollection<RecipientViewModel> newcol))
                return;

            newcol.CollectionChanged += referrer.OnRecipientsCollectionChanged;
        }

        private void OnRecipientsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Forwards the original arguments, then refreshes InfoBoxVisibility because the count
            // may have crossed between one and two recipients.
            RecipientCollectionChanged?.Invoke(this, e);
            Refresh();
        }

        private void Refresh()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InfoBoxVisibility)));
        }

        private void OnRecipientTypeChanged(object sender, RecipientAwareEventArgs e)
        {
            RecipientTypeChanged?.Invoke(this, e);
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsDragDropEnabled)
                return;

            var component = sender as RecipientControl;

            // Only a left-button press on a RecipientControl starts a drag.
            if (component != null && e.LeftButton == MouseButtonState.Pressed)
            {
                CaptureMouse();
                CreateDragDropWindow(component);

                try
                {
                    // DoDragDrop blocks until the drag ends, so the finally block runs after the
                    // drop or cancel. The recipient model itself is the payload that OnDrop reads
                    // back, and any exception from the drag is discarded.
                    DragDrop.DoDragDrop(component, component.Recipient, DragDropEffects.Move);
                }
                catch
                {
                }
                finally
                {
                    if (_dragdropWindow != null)
                    {
                        _dragdropWindow.Close();
                        _dragdropWindow = null;
                    }

                    e.Handled = true;
                }
            }
        }

        private void OnPreviewGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Called repeatedly during the drag. It moves the ghost window just right of the
            // cursor and forces the SizeAll cursor, and marking the event handled keeps WPF from
            // applying its default drag cursor.
            var position = GetCursorInPoints(this._dpiScale);
            this._dragdropWindow.Left = position.X + 1;
            this._dragdropWindow.Top = position.Y;
            Mouse.SetCursor(Cursors.SizeAll);
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            if (!IsDragDropEnabled)
                return;

            var component = sender as RecipientControl;

            if (component != null)
            {
                var target = component.Recipient;
                // marker is the target's position in the list before the move.
                var marker = Recipients.IndexOf(target);

                if (e.Data.GetDataPresent(typeof(RecipientViewModel)))
                {
                    var source = e.Data.GetData(typeof(RecipientViewModel)) as RecipientViewModel;
                    var index = Recipients.IndexOf(source);

                    // Example with A(1), B(2), C(3): dropping C (index 2) on A (marker 0) gives C
                    // order 1, and removing C then inserting at 0 yields C, A, B. Dropping A
                    // (index 0) on C (marker 2) gives A order 4; removing A leaves B, C, so
                    // inserting at 2 yields B, C, A. Only the dragged recipient's order changes,
                    // and dropping a recipient on itself leaves its order as is.
                    if (index > marker)
                        source.SigningOrder = target.SigningOrder;
                    else if (index < marker)
                        source.SigningOrder = target.SigningOrder + 1;

                    Recipients.Remove(source);
                    Recipients.Insert(marker, source);
                }
            }

            // Reached whenever dragging is enabled, even when the sender is not a
            // RecipientControl.
            e.Handled = true;
        }

        #region DnD helper methods

        private void CreateDragDropWindow(RecipientControl recipientControl)
        {
            // Borderless, transparent, not hit-testable and topmost, so it floats over other
            // windows and does not take mouse input or act as a drop target.
            this._dragdropWindow = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                AllowDrop = false,
                Background = null,
                IsHitTestVisible = false,
                SizeToContent = SizeToContent.WidthAndHeight,
                Topmost = true,
                ShowInTaskbar = false
            };

            var w = recipientControl.ActualWidth;
            var h = recipientControl.ActualHeight;

            // rect1 paints the recipient control through a VisualBrush at its current size, giving
            // a picture of the dragged row.
            var rect1 = new Rectangle
            {
                Width = w,
                Height = h,
                Fill = new VisualBrush(recipientControl)
                {
                    Stretch = Stretch.UniformToFill,
                    AlignmentX = AlignmentX.Left
                }
            };

            // rect2 is 5 units larger in each dimension and draws rect1 centered, which leaves
            // room for the soft black shadow around it.
            var rect2 = new Rectangle
            {
                Width = w + 5,
                Height = h + 5,
                Effect = new DropShadowEffect
                {
                    Color = Color.FromRgb(0, 0, 0),
                    ShadowDepth = 0,
                    Opacity = 0.5,
                    BlurRadius = 5
                },
                Fill = new VisualBrush(rect1)
                {
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Center,
                    AlignmentY = AlignmentY.Center
                }
            };

            this._dragdropWindow.Content = rect2;

            // Placed at the cursor before Show, so it appears where the drag starts.
            var position = GetCursorInPoints(this._dpiScale);
            this._dragdropWindow.Left = position.X;
            this._dragdropWindow.Top = position.Y;
            this._dragdropWindow.Show();
        }

        private Point GetCursorInPoints(DpiScale scale)
        {
            GetCursorPos(out POINT point);

            // GetCursorPos reports physical screen pixels, and dividing by the DPI scale gives WPF
            // units; for example, pixel (300, 150) at 150% scaling becomes (200, 100).
            return new Point(point.X / scale.DpiScaleX, point.Y / scale.DpiScaleY);
        }

        /// <summary>
        /// Two 32-bit ints laid out like the Win32 POINT that GetCursorPos fills; the implicit
        /// conversion copies the values without DPI scaling.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        /// <summary>
        /// Unlike GetCursorInPoints, this returns raw screen pixels through the implicit POINT
        /// conversion.
        /// </summary>
        public static Point GetCursorPosition()
        {
            GetCursorPos(out POINT point);

            return point;
        }
        #endregion
    }
}
