/*
 * Plays an animated GIF inside a WPF Image by letting System.Drawing's ImageAnimator advance
 * frames on a GDI+ Bitmap and copying each frame's pixels into a WriteableBitmap that serves as
 * Source. GIFSource is looked up first as a file path, then as an embedded resource in several
 * assemblies, and changing it or becoming visible reloads the bitmap. Frame notifications arrive
 * off the UI thread and are passed through the Dispatcher before pixels are copied. Visibility and
 * unloading drive PlayAnimation, which starts or stops the animator, and unloading also disposes
 * the bitmap and clears Source.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Bitmap = System.Drawing.Bitmap;
using Image = System.Drawing.Image;
using ImageAnimator = System.Drawing.ImageAnimator;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace Melvimex.Internal.WPF.Custom
{
    public class GIFImageControl : System.Windows.Controls.Image
    {
        #region Static Fields

        /// <summary>
        /// Setting a new path or resource name reloads the bitmap at once through
        /// SetImageGIFSource, and setting it to null or empty clears Source.
        /// </summary>
        public static readonly DependencyProperty GIFSourceProperty = DependencyProperty.Register("GIFSource",
        typeof(string), typeof(GIFImageControl),
        new FrameworkPropertyMetadata(string.Empty,
        new PropertyChangedCallback(GIFSource_Changed)));

        /// <summary>
        /// Defaults to true, but the callback only starts the animator when the control is also
        /// visible, so a hidden control stays still until it is shown.
        /// </summary>
        public static readonly DependencyProperty PlayAnimationProperty = DependencyProperty.Register("PlayAnimation",
        typeof(bool), typeof(GIFImageControl),
        new FrameworkPropertyMetadata(true,
        new PropertyChangedCallback(PlayAnimation_Changed)));

        #endregion

        #region Public Properties

        public string GIFSource
        {
            get => (string)GetValue(GIFSourceProperty);
            set => SetValue(GIFSourceProperty, value);
        }

        public bool PlayAnimation
        {
            get => (bool)GetValue(PlayAnimationProperty);
            set => SetValue(PlayAnimationProperty, value);
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// GDI+ image that ImageAnimator advances in place; this control disposes it whenever a new
        /// source is loaded or the control unloads.
        /// </summary>
        private Bitmap _bitmap = null;

        /// <summary>
        /// Last seen IsVisible value, so repeated visibility notifications with the same state do
        /// nothing.
        /// </summary>
        private bool _wasVisible;

        /// <summary>
        /// Pbgra32 target whose back buffer receives each frame; SetSource recreates it to match
        /// the bitmap's dimensions.
        /// </summary>
        private WriteableBitmap _writeableBitmap;

        #endregion

        #region Constructor

        public GIFImageControl()
        {
            IsVisibleChanged += GIFImageControl_IsVisibleChanged;
            Unloaded += GIFImageControl_Unloaded;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Win32 memory copy that moves raw pixel rows from the locked GDI+ frame into the WPF back
        /// buffer without converting pixel by pixel.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(nint dest, nint source, int Length);

        private static void GIFSource_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GIFImageControl).SetImageGIFSource();
        }

        private static void PlayAnimation_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not GIFImageControl gifImage) return;

            // Animation restarts only when the new value is true and the control is visible; every
            // other change falls through to StopAnimate.
            if ((bool)e.NewValue && gifImage.IsVisible)
            {
                if (gifImage._bitmap is not null)
                {
                    ImageAnimator.Animate(gifImage._bitmap, gifImage.OnFrameChanged);
                }

                return;
            }

            ImageAnimator.StopAnimate(gifImage._bitmap, gifImage.OnFrameChanged);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the bitmap's current frame into the WriteableBitmap, so SetSource must have
        /// created _writeableBitmap for the current bitmap first.
        /// </summary>
        public void DrawImage()
        {
            if (_bitmap == null)
            {
                return;
            }

            BitmapData? bitmapData = null;
            var lockTaken = false;
            try
            {
                // Locking as Format32bppPArgb makes GDI+ hand over premultiplied 32-bit pixels,
                // whose byte order in memory matches the WPF Pbgra32 back buffer, so a straight
                // copy works.
                bitmapData = _bitmap.LockBits(
                    new Rectangle(new Point(), _bitmap.Size),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppPArgb
                    );
                // With a zero timeout, a back buffer that cannot be locked right away causes this
                // frame to be skipped instead of blocking the UI thread.
                if (_writeableBitmap.TryLock(TimeSpan.FromSeconds(0)))
                {
                    lockTaken = true;
                    // The byte count is the WPF stride times the height; for a 100 by 50 frame the
                    // stride is 400 bytes, so 20,000 bytes are copied.
                    CopyMemory(
                        _writeableBitmap.BackBuffer,
                        bitmapData.Scan0,
                        _writeableBitmap.BackBufferStride * _bitmap.Height
                        );
                    // Marking the whole frame dirty makes WPF re-render the full image once the
                    // back buffer is unlocked.
                    _writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, _bitmap.Width, _bitmap.Height));
                }
            }
            catch (Exception exc)
            {
                // Failures while copying are logged and swallowed, so one bad frame does not stop
                // the UI thread.
                Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(exc);
            }
            finally
            {
                // Each lock is released only if it was actually taken, so a failed TryLock or
                // LockBits does not lead to unlocking something that was never locked.
                if (lockTaken)
                {
                    _writeableBitmap.Unlock();
                }
                if (bitmapData is not null)
                {
                    _bitmap.UnlockBits(bitmapData);
                }
            }
        }

        #endregion

        #region Private Methods

        private void GIFImageControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only real transitions act: becoming visible reloads the source and enables playback,
            // while becoming hidden disables playback, which stops the animator through
            // PlayAnimation_Changed.
            if (_wasVisible != IsVisible)
            {
                _wasVisible = IsVisible;
                if (IsVisible)
                {
                    SetImageGIFSource();
                    PlayAnimation = true;
                }
                else
                {
                    PlayAnimation = false;
                }
            }
        }

        private void GIFImageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Playback is stopped first, then the bitmap is disposed, and SetSource runs with no
            // bitmap, which leaves Source null.
            PlayAnimation = false;
            _bitmap?.Dispose();
            _bitmap = null;
            SetSource();
        }

        private void OnFrameChanged(object sender, EventArgs e)
        {
            // ImageAnimator raises this on its own worker thread, so the frame update is queued
            // onto the control's Dispatcher, where WPF objects may be touched.
            Dispatcher?.BeginInvoke(DispatcherPriority.Normal, new Action(OnFrameChangedInMainThread));
        }

        private void OnFrameChangedInMainThread()
        {
            // Queued callbacks can still arrive after playback was turned off, and they are
            // ignored here.
            if (!PlayAnimation)
            {
                return;
            }

            // UpdateFrames moves the bitmap to the frame the animator has reached before its
            // pixels are copied.
            ImageAnimator.UpdateFrames(_bitmap);
            DrawImage();
            InvalidateVisual();
        }

        private void SetImageGIFSource()
        {
            // The previous bitmap is stopped and disposed before a new one is loaded, so one
            // bitmap at a time is animated by this control.
            if (_bitmap != null)
            {
                ImageAnimator.StopAnimate(_bitmap, OnFrameChanged);
                _bitmap.Dispose();
                _bitmap = null;
            }

            if (string.IsNullOrEmpty(GIFSource))
            {
                Source = null;
                InvalidateVisual();
                return;
            }

            // Lookup order is a file on disk, then an embedded resource in this control's
            // assembly, the calling assembly, each non-dynamic assembly loaded in the domain, and
            // finally the entry assembly; if all of them fail, a FileNotFoundException is thrown.
            if (File.Exists(GIFSource))
            {
                _bitmap = (Bitmap)Image.FromFile(GIFSource);
            }
            else
            {
                // Search in assemblies
                Assembly? assemblyToSearch = Assembly.GetAssembly(GetType());
                _bitmap = GetBitmapResourceFromAssembly(assemblyToSearch);
                if (_bitmap == null)
                {
                    assemblyToSearch = Assembly.GetCallingAssembly();
                    _bitmap = GetBitmapResourceFromAssembly(assemblyToSearch);
                    if (_bitmap == null)
                    {
                        foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            // Dynamic assemblies are skipped, and their manifest resources are not
                            // queried.
                            if (loadedAssembly.IsDynamic)
                            {
                                continue;
                            }
                            _bitmap = GetBitmapResourceFromAssembly(loadedAssembly);
                            if (_bitmap != null)
                            {
                                break;
                            }
                        }
                    }

                    if (_bitmap == null)
                    {
                        assemblyToSearch = Assembly.GetEntryAssembly();
                        _bitmap = GetBitmapResourceFromAssembly(assemblyToSearch);
                        if (_bitmap == null)
                        {
                            throw new FileNotFoundException("GIF Source was not found.", GIFSource);
                        }
                    }
                }
            }

            // SetSource has to run before Animate so that the WriteableBitmap exists when the
            // first frame callback calls DrawImage.
            SetSource();

            if (PlayAnimation && IsVisible)
            {
                ImageAnimator.Animate(_bitmap, OnFrameChanged);
            }
        }

        private void SetSource()
        {
            // Set WritableBitmap
            if (_writeableBitmap != null)
            {
                _writeableBitmap = null;
            }

            if (_bitmap != null)
            {
                // The size comes from the GDI+ bitmap at 96 DPI, so one frame pixel maps to one
                // device-independent unit, and DrawImage then fills it with the current frame.
                _writeableBitmap = new WriteableBitmap(_bitmap.Width, _bitmap.Height, 96, 96, PixelFormats.Pbgra32, null);
                DrawImage();
            }

            // Source is assigned even when there is no bitmap, which leaves the Image empty.
            Source = _writeableBitmap;
        }

        private Bitmap GetBitmapResourceFromAssembly(Assembly? assemblyToSearch)
        {
            if (assemblyToSearch is not null)
            {
                var resourceNames = assemblyToSearch.GetManifestResourceNames();
                if (assemblyToSearch.FullName is not null)
                {
                    // The resource name is the assembly's simple name, a dot, and GIFSource; for
                    // an assembly named Sample.Ui and a GIFSource of Images.loading.gif, the name
                    // looked up is Sample.Ui.Images.loading.gif.
                    var resourceItem = $"{assemblyToSearch.FullName.Split(',')[0]}.{GIFSource}";
                    return resourceNames.Contains(resourceItem)
                        ? (Bitmap)Image.FromStream(assemblyToSearch.GetManifestResourceStream(resourceItem)!)
                        : null;
                }
            }

            return null;
        }

        #endregion
    }
}
