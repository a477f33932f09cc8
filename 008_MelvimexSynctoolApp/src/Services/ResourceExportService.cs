/*
 * Writes sync data to an .xlsx workbook using NPOI. Each public export method turns its input into
 * a list of SheetSpec objects, one per category of users or groups, and hands them to Export.
 * Export lays out one worksheet per spec, with a header row followed by one row per record, and
 * then writes the file to the given path. Initialize must be called first to supply the progress
 * service, because every export opens a progress scope from it. Row values are built lazily, so
 * the records are read while Export walks the data, inside each method's try block, and failures
 * are reported through the progress scope rather than thrown.
 */
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.App.Services
{
    class ResourceExportService : IResourceExportService
    {
        /// <summary>
        /// Set only by Initialize. Until then it is null, and any export call throws at
        /// CreateProgress; that call runs before the try block, so the error is not reported
        /// through progress.
        /// </summary>
        private IProgressService _progressService;

        public ResourceExportService()
        {

        }

        /// <summary>
        /// Builds eight sheets, four for users and then four for groups, covering removals,
        /// additions, changes and disabled entries. For changed items only the Source side of each
        /// change pair is written, and empty categories still get a sheet holding just the header
        /// row.
        /// </summary>
        public void ExportChanges(ResourceChanges changes, bool useSSO, string path)
        {
            using (var progress = _progressService.CreateProgress())
            {
                try
                {
                    // Path.GetFileName keeps only the file name for the status text, so
                    // "C:\out\changes.xlsx" gives "changes.xlsx".
                    progress.ReportStatus($"Exporting resource changes to {Path.GetFileName(path)}");

                    var specs = new List<SheetSpec>
                    {
                        CreateUserSheet(changes.MissingUsersInSource, useSSO, "Users to Remove"),
                        CreateUserSheet(changes.MissingUsersInTarget, useSSO, "Users to Add"),
                        CreateUserSheet(changes.ChangedUsers.Select(c => c.Source), useSSO, "Changed Users"),
                        CreateUserSheet(changes.DisabledUsers, useSSO, "Disabled Users"),
                        CreateGroupSheet(changes.MissingGroupsInSource, "Groups to Remove"),
                        CreateGroupSheet(changes.MissingGroupsInTarget, "Groups to Add"),
                        CreateGroupSheet(changes.ChangedGroups.Select(c => c.Source), "Changed Groups"),
                        CreateGroupSheet(changes.DisabledGroups, "Disabled Groups"),
                    };

                    Export(specs, path, progress);
                }
                catch (Exception ex)
                {
                    // Any exception from building or writing the workbook, file access errors
                    // included, ends here, and the full exception text is passed on as detail.
                    progress.ReportError("Failed to export data", true, EEventId.UnknownError, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Writes two sheets, named by the defaults "Users" and "Groups", holding every user and
        /// group in the resources.
        /// </summary>
        public void ExportResource(Resources resources, bool useSSO, string path)
        {
            using (var progress = _progressService.CreateProgress())
            {
                try
                {
                    progress.ReportStatus($"Exporting resources to {Path.GetFileName(path)}");

                    var specs = new List<SheetSpec>
                    {
                        CreateUserSheet(resources.Users, useSSO),
                        CreateGroupSheet(resources.Groups)
                    };

                    Export(specs, path, progress);
                }
                catch (Exception ex)
                {
                    progress.ReportError("Failed to export data", true, EEventId.UnknownError, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Writes per-operation results for nine categories, each row prefixed with the date,
        /// success flag, response code and details of that operation.
        /// </summary>
        public void ExportUpdate(UpdateResults resources, bool useSSO, string path)
        {
            using (var progress = _progressService.CreateProgress())
            {
                try
                {
                    progress.ReportStatus($"Exporting resources to {Path.GetFileName(path)}");

                    var specs = new List<SheetSpec>
                    {
                        CreateUserUpdateSheet(resources.AddedUsers, useSSO, "AddedUsers"),
                        CreateUserUpdateSheet(resources.DisabledUsers, useSSO, "DisabledUsers"),
                        CreateUserUpdateSheet(resources.RemovedUsers, useSSO, "RemovedUsers"),
                        CreateUserUpdateSheet(resources.UpdatedUsers, useSSO, "UpdatedUsers"),
                        CreateUserUpdateSheet(resources.UpdatedUserSecrets, useSSO, "UpdatedUserSecrets"),
                        CreateGroupUpdateSheet(resources.AddedGroups, "AddedGroups"),
                        CreateGroupUpdateSheet(resources.DisabledGroups, "DisabledGroups"),
                        CreateGroupUpdateSheet(resources.RemovedGroups, "RemovedGroups"),
                        CreateGroupUpdateSheet(resources.UpdatedGroups, "UpdatedGroups"),
                    };

                    // skipEmptySheet is true here, so categories with no results get no sheet, and
                    // if every category is empty no file is written at all.
                    Export(specs, path, progress, true);
                }
                catch (Exception ex)
                {
                    progress.ReportError("Failed to export data", true, EEventId.UnknownError, ex.ToString());
                }
            }
        }

        public void Initialize(IProgressService progressService)
        {
            _progressService = progressService;
        }

        /// <summary>
        /// Each group becomes one row whose seven cells follow the order of Headers. Members are
        /// listed by their primary address and aliases by their original text, each list combined
        /// by Stringify with a comma.
        /// </summary>
        private SheetSpec CreateGroupSheet(IEnumerable<Group> groups, string sheetName = "Groups")
        {
            return new SheetSpec()
            {
                Name = sheetName,
                Data = groups.Select(u => new List<string>
                {
                    u.InternalId,
                    u.PrimaryEmailAddress?.Original,
                    u.Name,
                    u.IsActive.ToString(),
                    u.Members?.Select(d => d.PrimaryEmailAddress.Original)?.Stringify(","),
                    u.Aliases?.Select(d => d.Original)?.Stringify(","),
                    u.OrganizationalUnitId,
                }),
                Headers = new List<string>
                {
                    "InternalId",
                    "GroupEmailAddress",
                    "GroupName",
                    "Is active",
                    "GroupMembers",
                    "Aliases",
                    "OU UID",
                }
            };
        }

        /// <summary>
        /// Uses the same group columns as CreateGroupSheet, preceded by four result columns, so the
        /// eleven cells line up with the eleven headers.
        /// </summary>
        private SheetSpec CreateGroupUpdateSheet(IEnumerable<UpdateResult<Group>> groups, string sheetName = "Groups")
        {
            return new SheetSpec()
            {
                Name = sheetName,
                Data = groups.Select(u => new List<string>
                {
                    u.Date.ToString(),
                    u.Success.ToString(),
                    u.ResponseCode.ToString(),
                    u.ResponseDetails,
                    (u.Source ?? u.TargetResult).InternalId,
                    (u.Source ?? u.TargetResult).PrimaryEmailAddress?.Original,
                    (u.Source ?? u.TargetResult).Name,
                    (u.Source ?? u.TargetResult).IsActive.ToString(),
                    (u.Source ?? u.TargetResult).Members?.Select(d => d.PrimaryEmailAddress.Original)?.Stringify(","),
                    (u.Source ?? u.TargetResult).Aliases?.Select(d => d.Original)?.Stringify(","),
                    (u.Source ?? u.TargetResult).OrganizationalUnitId,
                }),
                Headers = new List<string>
                {
                    "Date",
                    "Success", 
                    "ResponseCode",
                    "ResponseDetails",
                    "InternalId",
                    "GroupEmailAddress",
                    "GroupName",
                    "Is active",
                    "GroupMembers",
                    "Aliases",
                    "OU UID",
                }
            };
        }

        /// <summary>
        /// Each user becomes one row of nine cells in header order. The fourth column holds the SSO
        /// account key when useSSO is true and the password otherwise, and its header label
        /// switches with it.
        /// </summary>
        private SheetSpec CreateUserSheet(IEnumerable<User> users, bool useSSO, string sheetName = "Users")
        {
            return new SheetSpec()
            {
                Name = sheetName,
                Data = users.Select(u => new List<string>
                {
                    u.InternalId,
                    u.PrimaryEmailAddress?.Original,
                    u.Name,
                    useSSO ? u.SsoAccountKey : u.Password,
                    u.PhoneNumber?.Original,
                    u.IsActive.ToString(),
                    u.Delegates?.Select(d => d.Original)?.Stringify(","),
                    u.Aliases?.Select(d => d.Original)?.Stringify(","),
                    u.OrganizationalUnitId
                }),
                Headers = new List<string>
                {
                    "InternalId",
                    "E-mail",
                    "Full name",
                    useSSO ? "MelvimexAccountKey" : "Temporary password",
                    "Mobile phone",
                    "Is active",
                    "Delegates",
                    "Aliases",
                    "OU UID",
                }
            };
        }

        /// <summary>
        /// Combines the four result columns with the nine user columns of CreateUserSheet, giving
        /// thirteen cells per row to match the thirteen headers.
        /// </summary>
        private SheetSpec CreateUserUpdateSheet(IEnumerable<UpdateResult<User>> users, bool useSSO, string sheetName = "Users")
        {
            return new SheetSpec()
            {
                Name = sheetName,
                Data = users.Select(u => new List<string>
                {
                    u.Date.ToString(),
                    u.Success.ToString(),
                    u.ResponseCode.ToString(),
                    u.ResponseDetails,
                    (u.Source ?? u.TargetResult).InternalId,
                    (u.Source ?? u.TargetResult).PrimaryEmailAddress?.Original,
                    (u.Source ?? u.TargetResult).Name,
                    useSSO ? (u.Source ?? u.TargetResult).SsoAccountKey : (u.Source ?? u.TargetResult).Password,
                    (u.Source ?? u.TargetResult).PhoneNumber?.Original,
                    (u.Source ?? u.TargetResult).IsActive.ToString(),
                    (u.Source ?? u.TargetResult).Delegates?.Select(d => d.Original)?.Stringify(","),
                    (u.Source ?? u.TargetResult).Aliases?.Select(d => d.Original)?.Stringify(","),
                    (u.Source ?? u.TargetResult).OrganizationalUnitId
                }),
                Headers = new List<string>
                {
                    "Date",
                    "Success",
                    "ResponseCode",
                    "ResponseDetails",
                    "InternalId",
                    "E-mail",
                    "Full name",
                    useSSO ? "MelvimexAccountKey" : "Temporary password",
                    "Mobile phone",
                    "Is active",
                    "Delegates",
                    "Aliases",
                    "OU UID",
                }
            };
        }

        /// <summary>
        /// Worksheets appear in the order of the specs list. Row 0 holds the headers and data rows
        /// start at 1, with cells placed by column index from 0.
        /// </summary>
        private void Export(List<SheetSpec> sheets, string path, ISyncProgress progress, bool skipEmptySheet = false)
        {
            var workbook = new XSSFWorkbook();

            // Counts finished sheets so progress can be reported as a fraction of the spec count.
            double progressScale = 0;
            if(skipEmptySheet)
            {
                // Any() enumerates each lazy Data sequence, and the rows are enumerated again when
                // they are written below.
                if(sheets.All(s => !s.Data.Any()))
                {
                    return; // Don't output excel if no data is found, as no data is skipped
                }
            }

            // With skipEmptySheet false every spec is written, empty or not; with it true, only
            // specs with at least one row are written.
            foreach (var sheet in sheets.Where(s => s.Data.Any() || !skipEmptySheet))
            {
                var sheet1 = workbook.CreateSheet(sheet.Name);
                var rowIndex = 0;
                var row = sheet1.CreateRow(rowIndex);
                var headerIndex = 0;
                foreach (var header in sheet.Headers)
                {
                    var cell = row.CreateCell(headerIndex);
                    // Null headers and null cell values become empty strings, so every column
                    // position still gets a cell.
                    cell.SetCellValue(header ?? string.Empty);
                    headerIndex++;
                }

                foreach (var entry in sheet.Data)
                {
                    // Incremented before the row is created, so the first data row lands at index
                    // 1, just below the header.
                    rowIndex++;
                    var dataRow = sheet1.CreateRow(rowIndex);
                    headerIndex = 0;
                    foreach (var item in entry)
                    {
                        var cell = dataRow.CreateCell(headerIndex);
                        cell.SetCellValue(item ?? string.Empty);
                        headerIndex++;
                    }
                }

                progressScale++;

                // For example, with eight specs and three sheets written so far, this reports 3 /
                // 8 = 0.375.
                progress.Report(progressScale / sheets.Count);
            }

            // The workbook exists only in memory until here, and File.Create replaces any existing
            // file at path.
            using (var fs = File.Create(path))
            {
                workbook.Write(fs, false);
            }
        }

        /// <summary>
        /// Describes one worksheet: Name becomes the sheet name, Headers the first row, and each
        /// list in Data one further row, with its cells in the same order as Headers.
        /// </summary>
        class SheetSpec
        {
            public IEnumerable<List<string>> Data { get; set; }

            public List<string> Headers { get; set; }

            public string Name { get; set; }
        }

    }
}
