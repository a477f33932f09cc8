/*
 * Describes one expected spreadsheet column: a display name used for lookups, two header names of
 * which either may match, and whether the column may be absent.
 */
using CsvHelper.Configuration.Attributes;
using System.Runtime.CompilerServices;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Excel
{
    public class Column
    {
        public string FriendlyName;
        public string V1Name;
        public string V2Name;
        public bool IsOptional;

        public Column(string friendlyName, string v1Name, string v2Name, bool isOptional)
        {
            FriendlyName = friendlyName;
            V1Name = v1Name;
            V2Name = v2Name;
            IsOptional = isOptional;
        }

        /// <summary>
        /// With a single header name, both V1Name and V2Name hold it, so any check against either
        /// name is the same as a check against that one name.
        /// </summary>
        public Column(string friendlyName, string v2Name, bool isOptional)
        {
            FriendlyName = friendlyName;
            V1Name = v2Name;
            V2Name = v2Name;
            IsOptional = isOptional;
        }
    }
}
