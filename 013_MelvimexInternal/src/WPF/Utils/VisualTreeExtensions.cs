using System.Windows;

namespace Melvimex.Internal.WPF.Utils {
    public static class VisualTreeExtensions {
        /// <summary>
        /// The first descendant of type T in the visual tree named childName (any T when childName is
        /// null or empty), searched as <see cref="Utils.FindChild{T}"/> does; null when none.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject {
            return Utils.FindChild<T>(parent, childName);
        }
    }
}
