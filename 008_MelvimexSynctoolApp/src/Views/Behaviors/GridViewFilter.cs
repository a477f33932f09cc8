/*
 * Attaches a text filter to a ListView. Whenever the attached Filter value changes, the ListView's
 * item view gets a predicate that passes the text to each item implementing IFilter.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.App.Views.Behaviors
{
    public static class GridViewFilter
    {
        public static string GetFilter(DependencyObject obj)
        {
            return (string)obj.GetValue(FilterProperty);
        }

        public static void SetFilter(DependencyObject obj, string value)
        {
            obj.SetValue(FilterProperty, value);
        }

        /// <summary>
        /// Blank or whitespace text removes the predicate so every item shows again. Otherwise,
        /// items that don't implement IFilter always pass.
        /// </summary>
        private static void ApplyFilter(ICollectionView view, string filterValue)
        {
            if (string.IsNullOrWhiteSpace(filterValue))
                view.Filter = null;
            else
                view.Filter = p => p is IFilter filter ? filter.Filter(filterValue) : true;
        }

        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.RegisterAttached(
                "Filter",
                typeof(string),
                typeof(GridViewFilter),
                new UIPropertyMetadata(propertyChangedCallback: (o, e) =>
                {
                    // Targets other than a ListView are ignored, and their item views keep
                    // whatever filter they had.
                    if (o is ListView listView)
                        ApplyFilter(listView.Items, e.NewValue as string);
                }));
    }
}
