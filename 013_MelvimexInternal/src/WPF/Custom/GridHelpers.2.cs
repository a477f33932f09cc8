using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Custom
{
    /// <summary>
    /// This class is a XAML-helper for the WPF-designer programs.
    /// By adding this class, you can define the rows and columns of a grid through attached properties.
    /// </summary>
    public class GridHelpers
    {
        #region ColumnCount

        public static int GetColumnCount(DependencyObject obj) => (int)obj.GetValue(ColumnCountProperty);

        public static void SetColumnCount(DependencyObject obj, int value) => obj.SetValue(ColumnCountProperty, value);

        /// <summary>
        /// The default of -1 means "not set". Only values of 0 or more rebuild the definitions.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.RegisterAttached("ColumnCount", typeof(int), typeof(GridHelpers),
              new PropertyMetadata(-1, new PropertyChangedCallback(ColumnCountChanged)));

        public static void ColumnCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is Grid grid)
            {
                if ((int)e.NewValue >= 0)
                {
                    // The existing columns are replaced, so any columns declared in XAML are
                    // dropped.
                    grid.ColumnDefinitions.Clear();

                    for (int i = 0; i < (int)e.NewValue; i++)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    }

                    // New columns start as Auto, so StarColumns is applied again; it has no effect
                    // if set before ColumnCount.
                    SetStarColumns(grid);
                }
            }
        }

        #endregion ColumnCount

        #region ColumnSizeGroup

        public static void ColumnSizeGroupChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is Grid grid)
            {
                // A new value that is empty keeps the existing SharedSizeGroup values, because
                // they are only cleared when new ones are given.
                if (string.IsNullOrEmpty(e.NewValue.ToString()))
                {
                    return;
                }
                else
                {
                    SetColumnSizeGroup(grid);
                }
            }
        }

        public static readonly DependencyProperty ColumnSizeGroupProperty =
        DependencyProperty.RegisterAttached(
            "ColumnSizeGroup",
            typeof(string),
            typeof(GridHelpers),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback(ColumnSizeGroupChanged)));

        public static string GetColumnSizeGroup(DependencyObject obj) => (string)obj.GetValue(ColumnSizeGroupProperty);

        public static void SetColumnSizeGroup(DependencyObject obj, string value) => obj.SetValue(ColumnSizeGroupProperty, value);

        #endregion ColumnSizeGroup

        #region RowCount

        public static readonly DependencyProperty RowCountProperty =
                    DependencyProperty.RegisterAttached("RowCount", typeof(int), typeof(GridHelpers),
                    new PropertyMetadata(-1, new PropertyChangedCallback(RowCountChanged)));

        public static void RowCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is Grid grid)
            {
                if ((int)e.NewValue >= 0)
                {
                    grid.RowDefinitions.Clear();

                    for (int i = 0; i < (int)e.NewValue; i++)
                    {
                        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    }
                    SetStarRows(grid);
                }
            }
        }

        /// <summary>
        /// Returns the amount of rows to fill the grid programmatically with.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>The amount of rows to fill the grid with programmatically</returns>
        public static int GetRowCount(DependencyObject obj) => (int)obj.GetValue(RowCountProperty);

        /// <summary>
        /// Sets the amount of rows to fill the grid with programmatically
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value">The amount of rows to fill the grid with programmatically</param>
        public static void SetRowCount(DependencyObject obj, int value) => obj.SetValue(RowCountProperty, value);

        #endregion RowCount

        #region StarColumns

        public static readonly DependencyProperty StarColumnsProperty =
        DependencyProperty.RegisterAttached(
            "StarColumns",
            typeof(string),
            typeof(GridHelpers),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback(StarColumnsChanged)));

        public static void StarColumnsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is Grid grid)
            {
                if (string.IsNullOrEmpty(e.NewValue.ToString()))
                {
                    return;
                }
                else
                {
                    SetStarColumns(grid);
                }
            }
        }

        /// <summary>
        /// Returns the comma separated Columns where to add stars
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>A comma separated string of columns with star sizes applied</returns>
        public static string GetStarColumns(DependencyObject obj) => (string)obj.GetValue(StarColumnsProperty);

        /// <summary>
        /// Sets the comma separated Columns where to add stars
        /// </summary>
        /// <param name="value">A comma separated string of columns with star sizes applied</param>
        public static void SetStarColumns(DependencyObject obj, string value) => obj.SetValue(StarColumnsProperty, value);

        #endregion StarColumns

        #region StarRows

        public static readonly DependencyProperty StarRowsProperty =
        DependencyProperty.RegisterAttached(
            "StarRows",
            typeof(string),
            typeof(GridHelpers),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback(StarRowsChanged)));

        public static void StarRowsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is Grid grid)
            {
                if (string.IsNullOrEmpty(e.NewValue.ToString()))
                {
                    return;
                }
                else
                {
                    SetStarRows(grid);
                }
            }
        }

        /// <summary>
        /// Returns the comma separated rows where to add stars
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>A comma separated string of rows with star sizes applied</returns>
        public static string GetStarRows(DependencyObject obj) => (string)obj.GetValue(StarRowsProperty);

        /// <summary>
        /// Sets the comma separated rows where to add stars
        /// </summary>
        /// <param name="value">A comma separated string of rows with star sizes applied</param>
        public static void SetStarRows(DependencyObject obj, string value) => obj.SetValue(StarRowsProperty, value);

        #endregion StarRows

        private static void SetColumnSizeGroup(Grid grid)
        {
            // Names are matched to columns by position, e.g. "A,,B" groups columns 0 and 2 and
            // leaves column 1 alone.
            string[] columnSizeGroupNames = GetColumnSizeGroup(grid).Split(',');
            for (int i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                if (columnSizeGroupNames.Length > i && !string.IsNullOrWhiteSpace(columnSizeGroupNames[i]))
                {
                    grid.ColumnDefinitions[i].SharedSizeGroup = columnSizeGroupNames[i];
                }
            }
        }

        private static void SetStarColumns(Grid grid)
        {
            // Indices are compared as exact strings, so "0, 2" with a space does not match column
            // 2. Columns not listed are left unchanged.
            string[] starcolumns = GetStarColumns(grid).Split(',');
            for (int i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                if (starcolumns.Contains(i.ToString()))
                {
                    grid.ColumnDefinitions[i].Width = new GridLength(1, GridUnitType.Star);
                }
            }
        }

        private static void SetStarRows(Grid grid)
        {
            // Rows follow the same exact-string index matching as columns, e.g. "1,3" stars rows 1
            // and 3.
            string[] starrows = GetStarRows(grid).Split(',');
            for (int i = 0; i < grid.RowDefinitions.Count; i++)
            {
                if (starrows.Contains(i.ToString()))
                {
                    grid.RowDefinitions[i].Height = new GridLength(1, GridUnitType.Star);
                }
            }
        }
    }
}
