/*
 * Plays an animated GIF inside a WPF Image by decoding it with System.Drawing and copying each
 * frame into a WriteableBitmap that serves as Source. Setting GIFSource loads the bitmap from a
 * file path or an embedded manifest resource, rebuilds the WriteableBitmap and, when PlayAnimation
 * is true and the control is visible, registers the bitmap with ImageAnimator. ImageAnimator
 * reports frames from its own thread, so each callback is queued on the Dispatcher before the
 * frame is advanced and the pixels are copied. Visibility changes reload the GIF or stop the
 * animation, and unloading stops the animation, disposes the bitmap and clears Source.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;

namespace Melvimex.Internal.WPF.Custom
{
    public class GIFImageControl : System.Windows.Controls.Image
    {
        /// <summary>
        /// Defaults to an empty string, and every change runs SetImageGIFSource, which throws away
        /// the current bitmap and loads a new one.
        /// </summary>
        public static readonly DependencyProperty GIFSourceProperty =
            DependencyProperty.Register("GIFSource", typeof(string), typeof(GIFImageControl), new FrameworkPropertyMetadata("", GIFSource_Changed));

        /// <summary>
        /// Defaults to true. A change starts or stops ImageAnimator for the current bitmap, and
        /// frame updates already queued on the Dispatcher do nothing while it is false.
        /// </summary>
        public static readonly DependencyProperty PlayAnimationProperty =
            DependencyProperty.Register("PlayAnimation", typeof(bool), typeof(GIFImageControl), new FrameworkPropertyMetadata(true, PlayAnimation_Changed));

        /// <summary>
        /// Decoded GIF whose active frame ImageAnimator advances. This control owns it and disposes
        /// it when it is replaced or when the control unloads.
        /// </summary>
        private Bitmap _bitmap;
        /// <summary>
        /// The last IsVisible value the visibility handler acted on, so a repeated notification
        /// with the same value does nothing.
        /// </summary>
        private bool _wasVisible;
        /// <summary>
        /// Pbgra32 surface with the same pixel size as _bitmap. It is shown as Source and receives
        /// each frame's pixels.
        /// </summary>
        private WriteableBitmap _writeableBitmap;

        /// <summary>
        /// Copies Length raw bytes with no checks, so the caller must make sure both buffers hold
        /// at least that many.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr source, int Length);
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

        /// <summary>
        /// Only visibility and unload are hooked here. The bitmap itself is loaded when GIFSource
        /// changes or when the control becomes visible.
        /// </summary>
        public GIFImageControl()
        {
            IsVisibleChanged += GIFImageControl_IsVisibleChanged;
            Unloaded += GIFImageControl_Unloaded;
        }

        /// <summary>
        /// Copies the bitmap's current frame into the WriteableBitmap back buffer and marks the
        /// whole image dirty. It returns at once when no bitmap is loaded.
        /// </summary>
        public void DrawImage()
        {
            if (_bitmap == null)
            {
                return;
            }

            BitmapData bitmapData = null;

            // Both locks are tracked so that finally releases only what was actually acquired,
            // even when LockBits or the copy throws.
            Boolean lockTaken = false;
            try
            {
                // Locking as Format32bppPArgb gives 4 premultiplied bytes per pixel. This matches
                // the Pbgra32 WriteableBitmap, so rows line up for the raw copy.
                bitmapData = _bitmap.LockBits(new Rectangle(0, 0, _bitmap.Width, _bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                //Copy the data from the bitmap to the write back store
                if (_writeableBitmap.TryLock(TimeSpan.FromSeconds(0)))
                {
                    // TryLock with a zero timeout never waits. If the back buffer is busy, this
                    // frame is skipped rather than blocking the UI thread.
                    lockTaken = true;

                    // The byte count is the WPF stride times the height. For a 100×80 image at 4
                    // bytes per pixel the stride is 400, so 32000 bytes are copied.
                    CopyMemory(_writeableBitmap.BackBuffer, bitmapData.Scan0, _writeableBitmap.BackBufferStride * _bitmap.Height);
                    // Without a dirty rect WPF does not re-render the changed back buffer.
                    _writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, _bitmap.Width, _bitmap.Height));
                }

            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so one failed frame does not stop later
                // frame callbacks.
                MelvimexCore.Get<ILogger>().LogException(e, ELogLevel.Error);
            }
            finally
            {
                if (lockTaken)
                {
                    _writeableBitmap.Unlock();
                }
                // The bitmap is unlocked after the WriteableBitmap, and both unlocks run whether
                // or not the copy succeeded.
                if (bitmapData != null) _bitmap.UnlockBits(bitmapData);
            }
        }

        private static void GIFSource_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gifImageControl = (GIFImageControl)d;
            gifImageControl.SetImageGIFSource();
        }

        /// <summary>
        /// Animation starts only when the new value is true, the control is visible and a bitmap is
        /// loaded. Any other combination, including true while hidden, goes to StopAnimate.
        /// </summary>
        private static void PlayAnimation_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GIFImageControl gifImageControl = d as GIFImageControl;
            if (gifImageControl != null)
            {
                if ((bool)e.NewValue && gifImageControl.IsVisible)
                {
                    if (gifImageControl._bitmap != null)
                    {
                        ImageAnimator.Animate(gifImageControl._bitmap, gifImageControl.OnFrameChanged);
                    }
                }
                else
                {
                    ImageAnimator.StopAnimate(gifImageControl._bitmap, gifImageControl.OnFrameChanged);
                }
            }
        }

        /// <summary>
        /// Looks for an embedded resource named "&lt;simple assembly name&gt;.&lt;GIFSource&gt;".
        /// For example, an assembly whose full name starts "App.Ui," with GIFSource
        /// "Images.spinner.gif" is searched for "App.Ui.Images.spinner.gif". Returns null when the
        /// assembly is null, the name is absent or no stream comes back.
        /// </summary>
        private Bitmap GetBitmapResourceFromAssembly(Assembly assemblyToSearch)
        {
            if (assemblyToSearch != null)
            {
                string[] resourceNames = assemblyToSearch.GetManifestResourceNames();

                if (assemblyToSearch.FullName != null)
                {
                    // Splitting the full display name at the first comma leaves only the simple
                    // assembly name.
                    string resourceName = String.Format("{0}.{1}", assemblyToSearch.FullName.Split(new char[] { ',' })[0], GIFSource);

                    if (resourceNames.Contains(resourceName))
                    {
                        var manifestResourceStream = assemblyToSearch.GetManifestResourceStream(resourceName);
                        if (manifestResourceStream != null)
                        {
                            return (Bitmap)Image.FromStream(manifestResourceStream);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Becoming visible reloads the GIF before PlayAnimation is set. If PlayAnimation is
        /// already true, setting it raises no change callback, so the Animate call inside
        /// SetImageGIFSource is what restarts the animation. Becoming hidden only sets
        /// PlayAnimation to false, and that callback stops ImageAnimator.
        /// </summary>
        private void GIFImageControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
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

        /// <summary>
        /// The animation is stopped before the bitmap is disposed, so ImageAnimator no longer uses
        /// the bitmap. SetSource with a null bitmap then clears _writeableBitmap and sets Source to
        /// null.
        /// </summary>
        private void GIFImageControl_Unloaded(object sender, RoutedEventArgs e)
        {
            PlayAnimation = false;

            if (_bitmap != null)
            {
                _bitmap.Dispose();
            }

            _bitmap = null;
            SetSource();
        }

        /// <summary>
        /// ImageAnimator calls this when the next frame is due. It only queues the work, so the
        /// bitmap and the WPF objects are touched on the Dispatcher thread.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(OnFrameChangedInMainThread));
        }

        /// <summary>
        /// PlayAnimation is checked again because updates queued before a stop can still run.
        /// UpdateFrames moves _bitmap to the current frame before its pixels are copied.
        /// </summary>
        private void OnFrameChangedInMainThread()
        {
            if (PlayAnimation)
            {
                ImageAnimator.UpdateFrames(_bitmap);
                DrawImage();
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Any previous bitmap is stopped and disposed first, so ImageAnimator never keeps a
        /// disposed image. A null or empty GIFSource sets Source to null and loads nothing.
        /// </summary>
        private void SetImageGIFSource()
        {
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

            // An existing file path wins. Otherwise the resource is searched in this control's
            // assembly, then the calling assembly, then the other loaded assemblies, then the entry
            // assembly. If none has it,
            // FileNotFoundException is thrown.
            if (System.IO.File.Exists((GIFSource)))
            {
                // Image.FromFile keeps the file locked for as long as the bitmap exists.
                _bitmap = (Bitmap)Image.FromFile((GIFSource));
            }
            else
            {
                Assembly assemblyToSearch = Assembly.GetAssembly(GetType());
                _bitmap = GetBitmapResourceFromAssembly(assemblyToSearch);
                if (_bitmap == null)
                {
                    assemblyToSearch = Assembly.GetCallingAssembly();
                    _bitmap = GetBitmapResourceFromAssembly(assemblyToSearch);
                    if (_bitmap == null)
                    {
                        foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            // Dynamic assemblies are skipped because GetManifestResourceNames is
                            // not supported on them.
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
                        // GetEntryAssembly can return null, and GetBitmapResourceFromAssembly
                        // treats that as not found.
                        assemblyToSearch = Assembly.GetEntryAssembly();
                        _bitmap = GetBitmapResourceFromAssembly(assemblyToSearch);
                        if (_bitmap == null)
                        {
                            throw new System.IO.FileNotFoundException("GIF Source was not found.", GIFSource);
                        }
                    }
                }
            }

            // The surface is built and the first frame drawn before the animation is registered.
            SetSource();

            if (PlayAnimation && IsVisible)
            {
                ImageAnimator.Animate(_bitmap, OnFrameChanged);
            }
        }

        /// <summary>
        /// Replaces the display surface with a new one sized to the bitmap and draws the current
        /// frame into it. With no bitmap, Source becomes null.
        /// </summary>
        private void SetSource()
        {
            if (_writeableBitmap != null) _writeableBitmap = null;

            if (_bitmap != null)
            {
                // At 96 DPI one bitmap pixel maps to one device-independent unit.
                _writeableBitmap = new WriteableBitmap(_bitmap.Width, _bitmap.Height, 96, 96, PixelFormats.Pbgra32, null);
                DrawImage();
            }

            Source = _writeableBitmap;
        }
    }
}
