/*
 * Attached properties that let markup size a Grid. RowCount and ColumnCount rebuild the
 * definitions as that many Auto entries, StarRows and StarColumns list comma-separated zero-based
 * indices that get a 1* size, and ColumnSizeGroup lists shared size group names by column
 * position. Each change callback ignores targets that are not Grids, then calls a private applier
 * that reads the grid's current property values. Count changes reapply the star list, so star
 * indices may be set before or after the count. Size groups are applied only when ColumnSizeGroup
 * itself changes, and only to the columns that exist at that moment.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Custom
{
    public class GridHelpers
    {
        #region ColumnCount Property

        /// <summary>
        /// The default -1, like any negative value, leaves the grid's existing column definitions
        /// untouched.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty
          = DependencyProperty.RegisterAttached(
          "ColumnCount",
          typeof(int),
          typeof(GridHelpers),
          new PropertyMetadata(-1, ColumnCountChanged));

        public static void ColumnCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // A negative count is ignored, while 0 clears every column.
            if (!(obj is Grid) || (int)e.NewValue < 0)
            {
                return;
            }
            Grid grid = (Grid)obj;
            // Clearing first means the new count replaces the existing columns instead of
            // extending them, which drops their widths and size groups.
            grid.ColumnDefinitions.Clear();
            for (int i = 0; i < (int)e.NewValue; ++i)
            {
                grid.ColumnDefinitions.Add(
                    new ColumnDefinition()
                    {
                        Width = GridLength.Auto
                    });
            }

            // Example: ColumnCount 3 with StarColumns "1" gives Auto, 1*, Auto.
            SetStarColumns(grid);
        }

        public static void SetColumnCount(DependencyObject obj, int value)
        {
            obj.SetValue(ColumnCountProperty, value);
        }

        public static int GetColumnCount(DependencyObject obj)
        {
            return (int)obj.GetValue(ColumnCountProperty);
        }

        #endregion ColumnCount Property

        #region RowCount Property

        public static readonly DependencyProperty RowCountProperty
          = DependencyProperty.RegisterAttached(
          "RowCount",
          typeof(int),
          typeof(GridHelpers),
          new PropertyMetadata(-1, RowCountChanged));

        public static void RowCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is Grid) || (int)e.NewValue < 0)
            {
                return;
            }
            Grid grid = (Grid)obj;
            grid.RowDefinitions.Clear();
            for (int i = 0; i < (int)e.NewValue; ++i)
            {
                grid.RowDefinitions.Add(
                    new RowDefinition()
                    {
                        Height = GridLength.Auto
                    });
            }
            // Star rows are reapplied because the fresh rows are all Auto.
            SetStarRows(grid);
        }

        public static void SetRowCount(DependencyObject obj, int value)
        {
            obj.SetValue(RowCountProperty, value);
        }

        public static int GetRowCount(DependencyObject obj)
        {
            return (int)obj.GetValue(RowCountProperty);
        }

        #endregion RowCount Property

        #region ColumnSizeGroup Property

        /// <summary>
        /// Group names by column position: "A,,B" puts column 0 in group A, leaves column 1 alone
        /// and puts column 2 in group B.
        /// </summary>
        public static readonly DependencyProperty ColumnSizeGroupProperty
            = DependencyProperty.RegisterAttached(
                "ColumnSizeGroup",
                typeof(string),
                typeof(GridHelpers),
                new PropertyMetadata(string.Empty, ColumnSizeGroupChanged));


        public static void ColumnSizeGroupChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is Grid) || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                return;
            }
            var grid = (Grid)obj;
            // Calls the private one-argument overload, which applies the names, not the public
            // setter.
            SetColumnSizeGroup(grid);
        }

        public static void SetColumnSizeGroup(DependencyObject obj, string value)
        {
            obj.SetValue(ColumnSizeGroupProperty, value);
        }

        public static string GetColumnSizeGroup(DependencyObject obj)
        {
            return (string)obj.GetValue(ColumnSizeGroupProperty);
        }

        #endregion ColumnSizeGroup Property

        #region StarColumns Property

        /// <summary>
        /// Indices are matched as exact strings, so entries must be bare numbers: "0,2" stars
        /// columns 0 and 2, but "0, 2" stars only column 0.
        /// </summary>
        public static readonly DependencyProperty StarColumnsProperty
           = DependencyProperty.RegisterAttached(
           "StarColumns",
           typeof(string),
           typeof(GridHelpers),
           new PropertyMetadata(string.Empty, StarColumnsChanged));

        public static void StarColumnsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is Grid) || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                return;
            }
            var grid = (Grid)obj;
            // Only sets listed columns to 1*; a column dropped from the list keeps its star width
            // until the count rebuilds the columns.
            SetStarColumns(grid);
        }

        public static void SetStarColumns(DependencyObject obj, string value)
        {
            obj.SetValue(StarColumnsProperty, value);
        }

        public static string GetStarColumns(DependencyObject obj)
        {
            return (string)obj.GetValue(StarColumnsProperty);
        }

        #endregion StarColumns Property

        #region StarRows Property

        public static readonly DependencyProperty StarRowsProperty
          = DependencyProperty.RegisterAttached(
          "StarRows",
          typeof(string),
          typeof(GridHelpers),
          new PropertyMetadata(string.Empty, StarRowsChanged));

        public static void StarRowsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is Grid) || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                return;
            }
            Grid grid = (Grid)obj;
            SetStarRows(grid);
        }

        public static void SetStarRows(DependencyObject obj, string value)
        {
            obj.SetValue(StarRowsProperty, value);
        }

        public static string GetStarRows(DependencyObject obj)
        {
            return (string)obj.GetValue(StarRowsProperty);
        }

        private static void SetColumnSizeGroup(Grid grid)
        {
            var groups = GetColumnSizeGroup(grid).Split(',');
            for (var i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                // Columns beyond the end of the list, and blank entries such as the single one
                // from the empty default, keep whatever group they had.
                if (groups.Length > i && !string.IsNullOrWhiteSpace(groups[i]))
                {
                    // WPF throws for a group name that is not made of letters, digits and
                    // underscores starting with a non-digit.
                    grid.ColumnDefinitions[i].SharedSizeGroup = groups[i];
                }
            }
        }

        private static void SetStarColumns(Grid grid)
        {
            var starColumns = GetStarColumns(grid).Split(',');
            for (var i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                // LINQ Contains over the split pieces, each compared with the index written in
                // decimal.
                if (starColumns.Contains(i.ToString()))
                {
                    grid.ColumnDefinitions[i].Width = new GridLength(1, GridUnitType.Star);
                }
            }
        }

        private static void SetStarRows(Grid grid)
        {
            // Same matching rules as SetStarColumns, applied to rows.
            var starColumns = GetStarRows(grid).Split(',');
            for (var i = 0; i < grid.RowDefinitions.Count; i++)
            {
                if (starColumns.Contains(i.ToString()))
                {
                    grid.RowDefinitions[i].Height = new GridLength(1, GridUnitType.Star);
                }
            }
        }
        #endregion StarRows Property
    }
}
