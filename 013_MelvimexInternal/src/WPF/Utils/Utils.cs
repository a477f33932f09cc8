/*
 * Provides static helpers for searching WPF visual trees, picking a colour from a string and
 * classifying files by extension. FindChild walks down the visual tree depth first. FindParent
 * walks up it and, when no ancestor matches, falls back to FindChild from the topmost element it
 * reached. GenerateColor hashes a string with CalculateHash and uses the result to index a fixed
 * palette, so the same text always yields the same colour.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;

using Melvimex.Internal.WPF.Wrappers;

namespace Melvimex.Internal.WPF.Utils {
    internal static class Utils {
        #region Methods
        /// <summary>
        /// Returns the first match in depth-first order. When a name is given, a match must also be
        /// a FrameworkElement whose Name equals it, and a T-typed child with the wrong name is
        /// skipped together with its whole subtree.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject {
            if (parent == null) return default;

            T foundChild = default;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                if (!(child is T typedChild)) {
                    // Only children that are not T are searched recursively, and the first
                    // non-null result ends the loop.
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                    continue;
                }

                // If the child's name is set for search
                if (!string.IsNullOrEmpty(childName)) {
                    // If the child's name is of the request name
                    if (!(child is FrameworkElement frameworkElement) || frameworkElement.Name != childName) continue;

                    // found
                    foundChild = typedChild;
                    break;
                }

                // child element found.
                foundChild = typedChild;
                break;
            }

            return foundChild;
        }

        public static T FindParent<T>(DependencyObject child, string parentName) where T : DependencyObject {
            if (child == null) return default;

            // Get the parent of the child object
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject is T typedParent) {
                if (parentObject is FrameworkElement frameworkParent && frameworkParent.Name == parentName) {
                    return typedParent;
                }
            }

            // At the root the parent is null, so the search turns downward from the root using the
            // same name, and there an empty name accepts any T.
            return parentObject != null ? FindParent<T>(parentObject, parentName) : FindChild<T>(child, parentName);
        }

        public static System.Windows.Media.Color GenerateColor(string data) {
            if (data == null) return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(_colors[0]);
            // CalculateHash is never negative and stays below int.MaxValue, so the remainder falls
            // in 0 to 8. For example, a hash of 20 gives 20 % 9 = 2, which selects #FFFF8800.
            int hash = CalculateHash(data) % _colors.Count;
            return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(_colors[System.Math.Abs(hash)]);
        }

        public static EFileType GetFileType(string fileName) {
            // Null or whitespace names give Unknown. Otherwise only the last extension counts,
            // compared in lower case, so "a.tar.GZ" is a Folder and a name with no extension is
            // Unknown.
            return fileName switch {
                _ when string.IsNullOrWhiteSpace(fileName) => EFileType.Unknown,
                _ => Path.GetExtension(fileName).ToLower() switch {
                    ".jpg" or ".png" or ".gif" or ".bmp" or ".tff" or ".jpeg" or ".tiff" => EFileType.Image,
                    ".mov" or ".mpg" or ".mp4" or ".avi" => EFileType.Video,
                    ".tar" or ".zip" or ".rar" or ".gz" or ".7z" => EFileType.Folder,
                    ".txt" or ".rtf" or ".doc" or ".log" or ".docx" => EFileType.Document,
                    _ => EFileType.Unknown
                }
            };
        }

        #endregion

        private static readonly List<string> _colors = new List<string>() { "#FF00CCAA", "#FFFFCC00", "#FFFF8800", "#FFFF4400", "#FF8800FF", "#FFFF00CC", "#FFDDAA44", "#FFB0B0B0", "#FF111111" };
        private static int CalculateHash(string read) {
            // Adds each character code and then multiplies by a constant. In the default unchecked
            // context, ulong overflow wraps around instead of throwing.
            ulong hashedValue = 3074457345618258791ul;
            for (int i = 0; i < read.Length; i++) {
                hashedValue += read[i];
                hashedValue *= 3074457345618258799ul;
            }
            return (int)(hashedValue % int.MaxValue);
        }
    }
}
