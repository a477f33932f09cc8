/*
 * Builds the shell flags from the requested size and overlay, asks SHGetFileInfo for an icon
 * handle, and turns that handle into a managed Icon. When the shell returns no handle, the result
 * is null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Melvimex.Internal.Utils
{
    /// <summary>
    /// The shell's icon for a file, chosen by the file's extension (the file need not exist).
    /// </summary>
    public static class IconHelper
    {
        public enum IconSize
        {
            Large,
            Small
        }

        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_LARGEICON = 0x000000000;
        private const uint SHGFI_SMALLICON = 0x000000001;
        private const uint SHGFI_LINKOVERLAY = 0x000008000;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        /// <summary>
        /// The layout must match the Unicode SHFILEINFO that SHGetFileInfo fills: 260 characters
        /// for the display name and 80 for the type name. Its marshalled size is passed as
        /// cbFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Returns a copy of the shell icon, so the caller owns it; the shell's handle is released.
        /// </summary>
        public static Icon GetFileIcon(string path, IconSize size, bool linkOverlay)
        {
            // SHGFI_LARGEICON is zero, so leaving out the small bit selects large. For example,
            // Small without an overlay gives 0x100 | 0x10 | 0x1 = 0x111.
            uint flags = SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (size == IconSize.Small ? SHGFI_SMALLICON : SHGFI_LARGEICON);
            if (linkOverlay)
            {
                flags |= SHGFI_LINKOVERLAY;
            }

            var info = new SHFILEINFO();
            // The return value is ignored; success is judged by hIcon alone. With
            // SHGFI_USEFILEATTRIBUTES, FILE_ATTRIBUTE_NORMAL is used as the file's attributes
            // instead of reading the file.
            SHGetFileInfo(path, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), flags);
            if (info.hIcon == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                // An Icon from FromHandle does not own the handle, so it is cloned before
                // DestroyIcon runs. Without the clone, the returned icon would point to a
                // destroyed handle.
                return (Icon)Icon.FromHandle(info.hIcon).Clone();
            }
            finally
            {
                DestroyIcon(info.hIcon);
            }
        }
    }
}
