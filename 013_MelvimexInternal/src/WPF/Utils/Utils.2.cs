/*
 * Provides WPF helpers that search the visual tree by type and name, give a string a repeatable
 * color, and sort file names into categories by extension. FindParent turns to FindChild when it
 * reaches the root of the tree, and GenerateColor takes its palette index from CalculateHash.
 */
using Melvimex.Internal.WPF.Wrappers;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace Melvimex.Internal.WPF.Utils {
    internal static class Utils
    {
        /// <summary>
        /// The palette count sets the modulus, so adding or removing an entry changes the color of
        /// most strings.
        /// </summary>
        private static readonly List<string> _colors = new() { "#FF00CCAA", "#FFFFCC00", "#FFFF8800", "#FFFF4400", "#FF8800FF", "#FFFF00CC", "#FFDDAA44", "#FFB0B0B0", "#FF111111" };

        /// <summary>
        /// Performs a depth-first search for the first descendant of type T named childName, or for
        /// any T when childName is null or empty, and returns null if none is found.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName)
        where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            T candidate = null;
            var childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childCount; i++) {
                // The search recurses only into children that are not T, so the subtree under a
                // non-matching T is never searched.
                if (VisualTreeHelper.GetChild(parent, i) is not T) {
                    candidate = FindChild<T>(VisualTreeHelper.GetChild(parent, i), childName);
                    if (candidate != null) {
                        break;
                    }
                } else {
                    if (!string.IsNullOrEmpty(childName)) {
                        if (VisualTreeHelper.GetChild(parent, i) is not FrameworkElement frameworkElement || frameworkElement.Name != childName) {
                            continue;
                        }
                        candidate = (T)VisualTreeHelper.GetChild(parent, i);
                        break;
                    }
                    candidate = (T)VisualTreeHelper.GetChild(parent, i);
                    break;
                }
            }

            return candidate;
        }

        /// <summary>
        /// Walks upward, starting above child, to the first ancestor of type T that is a
        /// FrameworkElement named parentName.
        /// </summary>
        public static T FindParent<T>(DependencyObject child, string parentName)
        where T : DependencyObject
        {
            if (child == null)
            {
                return null;
            }

            var parent = VisualTreeHelper.GetParent(child);

            if (parent is T parentContainer) {
                if (parentContainer is FrameworkElement { Name: var name } && name == parentName) {
                    return (T)parent;
                }
            }

            // At the root, the search turns downward from that root element instead.
            if (parent == null)
            {
                return FindChild<T>(child, parentName);
            }

            return FindParent<T>(parent, parentName);
        }

        /// <summary>
        /// The hash does not vary per process, so a string keeps its color across runs. For
        /// example, a hash of 20 gives index 20 % 9 = 2, which is #FFFF8800.
        /// </summary>
        public static Color GenerateColor(string data) {
            return data == null
                ? (Color)ColorConverter.ConvertFromString(_colors[0])
                : (Color)ColorConverter.ConvertFromString(_colors[System.Math.Abs(CalculateHash(data)) % _colors.Count]);
        }

        public static EFileType GetFileType(string fileName) {
            if (string.IsNullOrWhiteSpace(fileName)) {
                return EFileType.Unknown;
            }

            // A name with no extension gives an empty string here and falls through to Unknown.
            var extension = Path.GetExtension(fileName).ToLower();

            switch (extension) {
                case ".jpg":
                case ".png":
                case ".gif":
                case ".bmp":
                case ".tff":
                case ".jpeg":
                case ".tiff":
                    return EFileType.Image;
                case ".mov":
                case ".mpg":
                case ".mp4":
                case ".avi":
                    return EFileType.Video;
                case ".tar":
                case ".zip":
                case ".rar":
                case ".gz":
                case ".7z":
                    return EFileType.Folder;
                case ".txt":
                case ".rtf":
                case ".doc":
                case ".log":
                case ".docx":
                    return EFileType.Document;
            }

            return EFileType.Unknown;
        }

        private static int CalculateHash(string read) {
            // Each char is added, then the sum is multiplied, and ulong overflow wraps in an
            // unchecked context.
            ulong hashedValue = 3074457345618258791uL;
            for (var i = 0; i < read.Length; i++) {
                hashedValue += read[i];
                hashedValue *= 3074457345618258799uL;
            }

            // The result lies in the range 0 to 2147483646, so the cast never yields a negative
            // value.
            return (int)(hashedValue % 2147483647uL);
        }
    }
}
