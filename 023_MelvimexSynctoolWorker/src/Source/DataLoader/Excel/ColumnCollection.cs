/*
 * Checks loaded spreadsheet tables against a list of expected columns and reads cell values by
 * display name. Every header comparison goes through ColumnsContainsColumn or the same inline
 * test. Header names are compared case-insensitively on both sides. A column counts as present
 * when its header matches either V1Name or V2Name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Excel
{
    public class ColumnCollection : List<Column>
    {
        /// <summary>
        /// Only columns not marked IsOptional are checked. Each one whose two header names are both
        /// absent is reported by its V2Name, even when V1Name is the header it was expected under.
        /// </summary>
        public List<string> GetMissingRequiredColumns(DataTable table)
        {
            List<string> missingColumns = new List<string>();
            IEnumerable<DataColumn> tableColumns = table.Columns.Cast<DataColumn>();
            if(tableColumns != null)
            {
                missingColumns = this.Where(x => !x.IsOptional).Where(column => !ColumnsContainsColumn(tableColumns, column)).Select(x => x.V2Name).ToList();
            }
            return missingColumns;
        }

        /// <summary>
        /// Counts required columns matched by either header name. Optional columns never add to the
        /// count.
        /// </summary>
        public int GetNumberOfRequiredColumnsTableHas(DataTable table)
        {
            int count = 0;
            IEnumerable<DataColumn> tableColumns = table.Columns.Cast<DataColumn>();
            if(tableColumns != null) {
                count = this.Where(x => !x.IsOptional).Count(column => ColumnsContainsColumn(tableColumns, column));
            }
            return count;
        }

        /// <summary>
        /// Uses the first Column whose FriendlyName matches exactly; this comparison is
        /// case-sensitive. An unknown name, or a header that is absent, returns string.Empty.
        /// </summary>
        public string GetValueFromColumn(string friendlyName, DataRow row)
        {
            string value = string.Empty;

            Column selectedColumn = this.FirstOrDefault(x => x.FriendlyName == friendlyName);
            if (selectedColumn != null)
            {
                IEnumerable<DataColumn> columns = row.Table.Columns.Cast<DataColumn>();
                if(columns != null)
                {
                    // Both reads are attempted in this order, so when a row has both headers the
                    // V2Name value overwrites the V1Name value. A failing read is swallowed and
                    // keeps whatever value was already set.
                    try
                    {
                        if(columns.Any(x => x.ColumnName.ToLowerInvariant() == selectedColumn.V1Name.ToLowerInvariant()))
                        {
                            value = row.Field<string>(selectedColumn.V1Name);
                        }
                    } catch { }
                    try
                    {
                        if(columns.Any(x => x.ColumnName.ToLowerInvariant() == selectedColumn.V2Name.ToLowerInvariant()))
                        {
                            value = row.Field<string>(selectedColumn.V2Name);
                        }
                    } catch { }
                }
            }
            return value;
        }

        /// <summary>
        /// Returns true unless some required column is missing. An empty collection, or one with
        /// only optional columns, returns true for any table.
        /// </summary>
        public bool TableHasRequiredColumns(DataTable table)
        {
            bool hasRequiredColumns = true;
            IEnumerable<DataColumn> tableColumns = table.Columns.Cast<DataColumn>();
            if(tableColumns != null)
            {
                if (this.Where(x => !x.IsOptional).Any(column => !ColumnsContainsColumn(tableColumns, column)))
                {
                    hasRequiredColumns = false;
                }
            }
            return hasRequiredColumns;
        }

        /// <summary>
        /// Both sides are lowered with ToLowerInvariant, so "Email" and "EMAIL" match.
        /// </summary>
        private bool ColumnsContainsColumn(IEnumerable<DataColumn> columns, Column column)
        {
            return columns.Any(x => x.ColumnName.ToLowerInvariant() == column.V1Name.ToLowerInvariant())
                || columns.Any(x => x.ColumnName.ToLowerInvariant() == column.V2Name.ToLowerInvariant());
        }
    }
}
