/*
 * Turns an Excel workbook or a delimited text file into the sync's source users and groups, and
 * also writes blank template files with the expected headers. Load runs the parse on a worker
 * task: the file is read into one or more DataTables, and each table is then sorted into a user
 * table or a group table by how many of each column set it matches. Rows are then turned into User
 * and Group objects, with email checks and duplicate handling. The SSO setting runs through the
 * whole path, because it renames the user password column and decides whether that value becomes
 * an SSO key or a password.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Excel
{
    internal class ExcelSourceDataLoader : SourceWorkerBase, ISourceDataLoader, IDisposable, ISourceExample
    {
        public ExcelSourceDataLoader(Settings.Current.SourceSettings source, Settings.Current.SyncSettings settings, TypeRegistery factories)
            : base(source, settings, factories)
        {
        }

        /// <summary>
        /// Builds the bytes of a template file that holds only header rows. The headers are the
        /// V2Name values from the same column definitions the parser checks against, so a template
        /// can be filled in and loaded back. The SSO setting is read here as well, so the user
        /// password header matches the current mode.
        /// </summary>
        public byte[] CreateExampleFile(ISyncProgress progress, ESourceExampleType fileType)
        {
            switch (fileType)
            {
                case ESourceExampleType.Excel:
                    {
                        // The workbook gets a "Users" sheet and a "Groups" sheet, each with a
                        // single header row at index 0. GetDataSetFromWorkBook reads index 0 as
                        // the header row.
                        var workbook = new NPOI.XSSF.UserModel.XSSFWorkbook();

                        var userRow = workbook.CreateSheet("Users").CreateRow(0);

                        var userColumns = GetUserColumns(!_settings.UpdateSettings.NoSSOLogin);
                        var colIndex = 0;
                        foreach(var column in userColumns)
                        {
                            userRow.CreateCell(colIndex++).SetCellValue(column.V2Name);
                        }

                        var groupRow = workbook.CreateSheet("Groups").CreateRow(0);

                        var groupColumns = GetGroupColumns();
                        colIndex = 0;
                        foreach (var column in groupColumns)
                        {
                            groupRow.CreateCell(colIndex++).SetCellValue(column.V2Name);
                        }

                        using (var stream = new MemoryStream())
                        {
                            // NPOI's Write may close the stream. MemoryStream.ToArray still
                            // returns the buffer after the stream is closed, so the bytes can be
                            // read on the next line.
                            workbook.Write(stream, false);
                            return stream.ToArray();
                        }
                    }
                case ESourceExampleType.UserCSV:
                    {
                        var userColumns = GetUserColumns(!_settings.UpdateSettings.NoSSOLogin);
                        // Each header is wrapped in double quotes and joined with "; ". For the
                        // CSV, semicolons outnumber the other delimiters in the header line, so
                        // DetectDelimiter picks ';' when the file is loaded back.
                        return Encoding.UTF8.GetBytes(userColumns.Select(c => "\"" + c.V2Name + "\"").Stringify("; "));
                    }
                // The default label shares this block, so any example type other than Excel or
                // UserCSV gives the group header line.
                case ESourceExampleType.GroupCSV:
                default:
                    {
                        var groupColumns = GetGroupColumns();
                        return Encoding.UTF8.GetBytes(groupColumns.Select(c => "\"" + c.V2Name + "\"").Stringify("; "));
                    }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The file path and SSO flag are read from settings here, before the parse is handed to
        /// the task, which then carries the whole load and classification.
        /// </summary>
        public async Task<DataModel.SourceResources> Load(ISyncProgress progress)
        {
            var filePath = _source.ExcelSyncSettings.ExcelFilePath;
            var sso = !_settings.UpdateSettings.NoSSOLogin;

            return await Task.Factory.StartNew(() => LoadScimModelFromTabularFile(filePath, sso, progress));
        }

        /// <summary>
        /// No connection is opened for a file source, so this returns true without touching the
        /// file.
        /// </summary>
        public Task<bool> TestConnection(ISyncProgress progress)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns the encoding to decode the file with and the number of leading BOM bytes to
        /// skip. The encoding comes from a StreamReader that is allowed to detect a BOM; the reader
        /// only settles on an encoding after its first read, which is why 40 chars are read before
        /// CurrentEncoding is taken. The BOM length is found separately by matching bytes: EF BB BF
        /// gives 3, FE FF or FF FE gives 2, and anything else gives 0.
        /// </summary>
        private static Tuple<Encoding, int> CheckData(byte[] bytes)
        {
            Encoding encoding;
            using (var ms = new MemoryStream(bytes))
            {
                using (var reader = new StreamReader(ms, true))
                {
                    char[] buf = new char[40];
                    reader.Read(buf, 0, 40);
                    encoding = reader.CurrentEncoding;
                    if (encoding == Encoding.ASCII)
                    {
                        encoding = Encoding.UTF8;
                    }
                }
            }

            var bomLength = 0;
            if (bytes.Length > 2 && bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf)
            {
                bomLength = 3;
            }
            else if (bytes.Length > 2 && bytes[0] == 0xfe && bytes[1] == 0xff)
            {
                bomLength = 2;
            }
            else if (bytes.Length > 2 && bytes[0] == 0xff && bytes[1] == 0xfe)
            {
                bomLength = 2;
            }

            return Tuple.Create(encoding, bomLength);
        }

        /// <summary>
        /// Values TryConvertStringToBoolean counts as true once lowercased. Any other non-blank
        /// text is false.
        /// </summary>
        private static readonly List<string> _trueList = new List<string>() { "1", "yes", "true" };
        /// <summary>
        /// Picks ';', ',' or tab, whichever occurs most often in the first line. For example
        /// "email;name,phone;active" has two ';' and one ',', so ';' wins. OrderByDescending is
        /// stable, so a tie keeps list order, and a line with no delimiter gives ';'. Afterwards
        /// the stream is rewound and the reader's buffer is dropped, so CsvHelper starts again from
        /// the first line.
        /// </summary>
        private static char DetectDelimiter(StreamReader reader, int rowsToCheck = 1)
        {
            var d = new List<char>();
            d.Add(';');
            d.Add(',');
            d.Add('\t');
            var ln = reader.ReadLine();
            reader.BaseStream.Position = 0;
            reader.DiscardBufferedData();

            return d.OrderByDescending(v => ln.Count(c => c == v)).First();
        }

        private static DataTable GetDataTableFromCsv(string path, bool isFirstRowHeader)
        {
            var dataTable = new DataTable();

            //Read content as bytes to detect Byte-order-mark
            var bytes = File.ReadAllBytes(path);
            // The BOM bytes are cut off through the MemoryStream's index and count below. The
            // encoding is still passed to the StreamReader explicitly, because the reader then
            // sees no BOM.
            var b = CheckData(bytes);
            var encoding = b.Item1;
            var bomLength = b.Item2;

            //Read from correct start in filestream to avoid confusing CsvHelper
            using (var ms = new MemoryStream(bytes, index: bomLength, count: bytes.Length - bomLength))
            using (var reader = new StreamReader(ms, encoding))
            {
                var _delimiter = DetectDelimiter(reader).ToString();
                // Fields are trimmed and parsed as RFC 4180. With BadDataFound set to null,
                // malformed quoting is not reported.
                var config = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    Delimiter = _delimiter,
                    BadDataFound = null,
                    TrimOptions = CsvHelper.Configuration.TrimOptions.Trim,
                    Mode = CsvHelper.CsvMode.RFC4180                    
                };

                using (var csvReader = new CsvHelper.CsvReader(reader, config, leaveOpen: false))
                {
                    // The first record is the header. Header fields are read by index until
                    // TryGetField returns false past the last one. Blank header cells are skipped,
                    // so they produce no DataTable column.
                    csvReader.Read();
                    csvReader.ReadHeader();
                    bool hasValues = true;
                    int i = 0;
                    while (true == hasValues)
                    {
                        var headerValue = string.Empty;
                        hasValues = csvReader.TryGetField<string>(i, out headerValue);
                        i++;

                        if (!string.IsNullOrWhiteSpace(headerValue))
                        {
                            dataTable.Columns.Add(headerValue);
                        }
                    }

                    // Each data row is filled by header name rather than by position.
                    // DataColumn.DataType defaults to string, so every value comes back as text. A
                    // repeated header name would make Columns.Add throw DuplicateNameException.
                    while (csvReader.Read())
                    {
                        var toAdd = dataTable.NewRow();
                        foreach (DataColumn column in dataTable.Columns)
                        {
                            toAdd[column.ColumnName] = csvReader.GetField(column.DataType, column.ColumnName);
                        }
                        dataTable.Rows.Add(toAdd);
                    }
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Column definitions for the group table. The first argument is the key that
        /// GetGroupsFromDataTable passes to GetValueFromColumn, and the second is the V2Name used
        /// as the template header.
        /// </summary>
        private static ColumnCollection GetGroupColumns()
        {
            return new ColumnCollection
            {
                new Column("groupname", "GroupName", false),
                new Column("groupemailaddress", "GroupEmailAddress", false),
                new Column("groupmembers", "GroupMembers", false),
                new Column("organizationalunit", "OU UID", true),
                new Column("active", "IsActive", "Is active", true),
                new Column("aliases", "Aliases", true),
                new Column("internalid", "InternalId", true)
            }; ;
        }

        /// <summary>
        /// Sorts each table by comparing how many of the user columns and how many of the group
        /// columns GetNumberOfRequiredColumnsTableHas reports for it. A table with more user
        /// matches becomes a user table, and any other non-zero result becomes a group table, so a
        /// tie such as 2 against 2 goes to groups. A table matching neither is reported and
        /// ignored.
        /// </summary>
        private void FillScimCollectionFromTable(DataModel.SourceResources source, List<DataTable> tables, bool hasSSO, ISyncProgress progress)
        {
            var userdataTable = new List<DataTable>();
            var groupDataTable = new List<DataTable>();

            foreach (var table in tables)
            {
                var numberOfUserColumns = GetNumberOfUserDataColumnsFound(table, hasSSO);
                var numberOfGroupColumns = GetNumberOfGroupDataColumnsFound(table);

                if (numberOfUserColumns == 0 && numberOfGroupColumns == 0)
                {
                    progress.ReportError($"Cannot determine type of Excel table {table.TableName} template based on provided columns, please make sure the Excel file has all required columns.", true, EEventId.ExcelParsingUnknownTableError, null);
                }
                else if (numberOfUserColumns > numberOfGroupColumns)
                {
                    userdataTable.Add(table);
                }
                else
                {
                    groupDataTable.Add(table);
                }


            }

            // You can only have one table with users and one table with groups yet
            if (userdataTable.Count > 1 || groupDataTable.Count > 1)
            {
                // Even after this error, parsing goes on with the first table of each kind below.
                progress.ReportError($"Cannot determine type of Excel table template based on provided columns (multiple tables with similar signature), please make sure the Excel file has all required columns.", true, EEventId.ExcelParsingMultipleTablesError, null);
            }
            else if (userdataTable.Count == 0 && groupDataTable.Count == 0)
            {
                progress.ReportError($"Cannot determine type of Excel table template based on provided columns (no valid tables), please make sure the Excel file has all required columns.", true, EEventId.ExcelParsingNoTablesError, null);
            }

            if (userdataTable.Any())
            {
                // Users are given the first half of this step's progress range and groups the
                // second half. A file with only one kind of table leaves the other property unset.
                source.Users = GetUsersFromDatatable(userdataTable.First(), hasSSO, new SubSyncProgress(progress, 0, 0.5));
            }
            if (groupDataTable.Any())
            {
                source.Groups = GetGroupsFromDataTable(groupDataTable.First(), new SubSyncProgress(progress, 0.5, 1));
            }
        }

        /// <summary>
        /// Turns each sheet into a DataTable named after the sheet. Row 0 supplies the column names
        /// from its cells' text, and later rows are read by index up to that column count. Missing
        /// cells become "", missing rows are skipped, and every value is the cell's ToString text,
        /// so numbers and booleans arrive as strings.
        /// </summary>
        private DataSet GetDataSetFromWorkBook(NPOI.XSSF.UserModel.XSSFWorkbook workbook)
        {
            var dataSet = new DataSet();

            for (var j = 0; j < workbook.NumberOfSheets; j++)
            {
                var sheet = workbook.GetSheetAt(j);
                var columnCount = 0;
                var dataTable = new DataTable(sheet.SheetName);

                for (int i = 0; i <= sheet.LastRowNum; i++)
                {
                    NPOI.SS.UserModel.IRow row = sheet.GetRow(i);
                    if (row == null)
                    {
                        continue;
                    }

                    if (i == 0)
                    {
                        // Only the header cells that exist are enumerated. If row 0 is missing,
                        // columnCount stays 0 and later rows are added with no values.
                        foreach (NPOI.SS.UserModel.ICell c in row.Cells)
                        {
                            dataTable.Columns.Add(c.ToString());
                            columnCount++;
                        }
                        continue;
                    }

                    var dataRow = new List<string>();
                    for (int j2 = 0; j2 < columnCount; j2++)
                    {
                        dataRow.Add(row.GetCell(j2) != null ? row.GetCell(j2).ToString() : "");
                    }
                    dataTable.Rows.Add(dataRow.ToArray());
                }

                dataSet.Tables.Add(dataTable);
            }

            return dataSet;
        }

        /// <summary>
        /// Builds groups row by row. A row is skipped when its email is blank or invalid. Invalid
        /// aliases are reported and dropped, and invalid members are reported and not added. Rows
        /// that share a primary email add to one group: the first row sets the name, OU, aliases,
        /// active flag and id, and later rows only add members.
        /// </summary>
        private List<DataModel.Group> GetGroupsFromDataTable(DataTable table, ISyncProgress progress)
        {
            progress.ReportStatus("Parsing groups from data table", EEventId.ExcelParsingGroups);

            var groups = new List<DataModel.Group>();

            // A table with no columns at all, such as an empty sheet, gives an empty list with
            // only a warning.
            if (table.Columns.Count == 0)
            {
                _logger.Log("Found no columns in data table", ESyncLogLevel.Warning);
                return groups;
            }

            var columns = GetGroupColumns();

            // Missing columns stop the whole table: the names come from GetMissingRequiredColumns
            // and no rows are read.
            if (!columns.TableHasRequiredColumns(table))
            {
                progress.ReportError($"Invalid Excel format; Columns {string.Join(", ", columns.GetMissingRequiredColumns(table).ToArray())} expected but not available in '{table.TableName}'.", true, EEventId.ExcelParsingGroupsColumnError);
                return groups;
            }

            DataModel.Group group;
            // Dictionary lookups rely on EmailAddress equality. Because of that, two rows count as
            // the same group only when their EmailAddress values compare equal.
            var groupCollection = new Dictionary<EmailAddress, DataModel.Group>(); //use dictionary to find email duplicates. On duplicate email the members are merged and all other fields are used from the first email found
            var progressCount = new CountProgress(progress, table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                progressCount++;
                var displayName = columns.GetValueFromColumn("groupname", row);
                var emailAddress = columns.GetValueFromColumn("groupemailaddress", row);
                var members = columns.GetValueFromColumn("groupmembers", row);
                var organizationalUnit = columns.GetValueFromColumn("organizationalunit", row);
                var aliases = columns.GetValueFromColumn("aliases", row);
                var active = columns.GetValueFromColumn("active", row);
                var internalId = columns.GetValueFromColumn("internalid", row);

                // Members and aliases may be listed in one cell, separated by commas or
                // semicolons. TryConvertStringToList explains which separator wins.
                var memberConverted = TryConvertStringToList(members);
                var aliasesConverted = TryConvertStringToList(aliases);

                if (string.IsNullOrWhiteSpace(emailAddress))
                {
                    _logger.Log("Row with empty email address found in data table.", ESyncLogLevel.Info);
                    continue; // we can't add a group without an email address
                }
                else
                {
                    // memberEmailAddresses is a lazy query. It builds new EmailAddress objects
                    // each time it is enumerated, in the Any, Where and AddRange calls below.
                    var memberEmailAddresses = memberConverted.Select(e => new EmailAddress(e));
                    var emailAddressParsed = new EmailAddress(emailAddress);
                    var aliasesEmailAddressesParsed = aliasesConverted.Select(e => new EmailAddress(e)).ToList();

                    if (!emailAddressParsed.IsValid)
                    {
                        progress.ReportError($"Group with invalid email address {emailAddressParsed.Original} found in data table", false, EEventId.ExcelParsingGroupsEmailError);
                        continue;//skip this group
                    }

                    if (aliasesEmailAddressesParsed.Any(e => !e.IsValid))
                    {
                        progress.ReportError($"Group {emailAddressParsed.Canonical} with invalid alias address {string.Join(",", aliasesEmailAddressesParsed.Where(e => !e.IsValid).Select(e => e.Original))} found in data table", false, EEventId.ExcelParsingGroupsAliasError);
                    }

                    if ( !groupCollection.ContainsKey(emailAddressParsed) )
                    {
                        group = new DataModel.Group
                        {
                            Name = displayName,
                            PrimaryEmailAddress = emailAddressParsed,
                            OrganizationalUnitId = organizationalUnit,
                            Aliases = aliasesEmailAddressesParsed.Where(e => e.IsValid).ToList(),
                            IsActive = TryConvertStringToBoolean(active, true),
                            InternalId = internalId,
                            Members = new List<DataModel.Resource>()
                        };
                        groups.Add(group);
                        // The group is stored in both the result list and the lookup. A later row
                        // with the same email changes this same object.
                        groupCollection[emailAddressParsed] = group;
                    }
                    else
                    {
                        _logger.Log("Multiple entries in data table for the same group " + emailAddressParsed.Canonical, ESyncLogLevel.Trace);
                        group = groupCollection[emailAddressParsed];
                    }

                    if (memberEmailAddresses.Any(e => !e.IsValid))
                    {
                        progress.ReportError($"Group {emailAddressParsed.Canonical} with invalid members address {string.Join(",", memberEmailAddresses.Where(e => !e.IsValid).Select(e => e.Original))} found in data table", false, EEventId.ExcelParsingGroupsMemberError);
                    }

                    //choice made not to overwrite fields because all domains need to be checked anyway and it becomes hard to figure out which fields are from which domain
                    //updating only the members in order to merge members of different email addresses for the same group
                    group.Members.AddRange(memberEmailAddresses.Where(m => m.IsValid).Select(e => new DataModel.MemberUser { PrimaryEmailAddress = e }));//only add valid addresses
                }
            }

            //update Created Group to inactive if group has no valid members after filtering invalid email addresses earlier
            foreach (var g in groups)
            {
                // A group only stays active if it was marked active and ended up with at least one
                // valid member. For example, a blank "IsActive" cell gives true, but if every
                // member address is invalid the group becomes inactive here.
                g.IsActive = g.IsActive && g.Members.Any();
            }
            return groups;
        }

        /// <summary>
        /// Used only to classify a table. The count is the number of group columns the table has,
        /// as counted by ColumnCollection.
        /// </summary>
        private int GetNumberOfGroupDataColumnsFound(DataTable table)
        {
            var columns = GetGroupColumns().GetNumberOfRequiredColumnsTableHas(table);
            return columns;
        }

        private int GetNumberOfUserDataColumnsFound(DataTable table, bool hasSSO)
        {
            var columns = GetUserColumns(hasSSO).GetNumberOfRequiredColumnsTableHas(table);
            return columns;
        }

        /// <summary>
        /// User column definitions. The key "password" maps to the "MelvimexAccountKey" header when
        /// SSO is on and to "TmpPassword" when it is off. The same key is used while parsing, and
        /// the value is then stored as SsoAccountKey or as Password.
        /// </summary>
        private ColumnCollection GetUserColumns(bool hasSSO)
        {
            var columns = new ColumnCollection
            {
                new Column("email", "EmailAddress", "E-mail", false),
                new Column("name", "Name", "Full name", false)
            };

            if (hasSSO)
            {
                columns.Add(new Column("password", "MelvimexAccountKey", "MelvimexAccountKey", false));
            }
            else
            {
                columns.Add(new Column("password", "TmpPassword", "Temporary password", false));
            }

            columns.Add(new Column("phone", "PhoneNumber", "Mobile phone", false));
            columns.Add(new Column("active", "IsActive", "Is active", false));
            columns.Add(new Column("delegates", "Delegates", true));
            columns.Add(new Column("aliases", "Aliases", true));
            columns.Add(new Column("organizationalunit", "OU UID", true));
            columns.Add(new Column("internalid", "InternalId", true));

            return columns;
        }

        /// <summary>
        /// Builds one user per row. A row is skipped when its email is blank or invalid. Invalid
        /// aliases and delegates are reported but stay in the lists given to the user. A repeated
        /// primary email reports an error and stops the loop, so only the users before that row are
        /// returned. For example, if rows 1 and 3 share an address, rows 1 and 2 are kept and row 4
        /// onward is never read.
        /// </summary>
        private List<DataModel.User> GetUsersFromDatatable(DataTable table, bool hasSSO, ISyncProgress progress)
        {
            var users = new List<DataModel.User>();
            progress.ReportStatus("Parsing users from data table", EEventId.ExcelParsingUsers);
            // A table with no columns gives an empty list and only a trace message. The group
            // parser logs a warning in the same case.
            if (table.Columns.Count == 0)
            {
                _logger.Log("No data found", ESyncLogLevel.Trace);
                return users;
            }

            var columns = GetUserColumns(hasSSO);

            if (!columns.TableHasRequiredColumns(table))
            {
                progress.ReportError($"Invalid Excel format; Columns {string.Join(", ", columns.GetMissingRequiredColumns(table).ToArray())} expected but not available in '{table.TableName}'", true, EEventId.ExcelParsingUsersColumnError);
                return users;
            }

            var progressCount = new CountProgress(progress, table.Rows.Count);
            HashSet<EmailAddress> addedEmailAddresses = new HashSet<EmailAddress>();
            foreach (DataRow row in table.Rows)
            {
                progressCount++;

                var email = columns.GetValueFromColumn("email", row);
                var name = columns.GetValueFromColumn("name", row);
                var sso = columns.GetValueFromColumn("password", row);
                var phone = columns.GetValueFromColumn("phone", row);
                var active = columns.GetValueFromColumn("active", row);
                var delegates = columns.GetValueFromColumn("delegates", row);
                var aliases = columns.GetValueFromColumn("aliases", row);
                var organizationalUnit = columns.GetValueFromColumn("organizationalunit", row);
                var internalId = columns.GetValueFromColumn("internalid", row);

                var convertedAliases = TryConvertStringToList(aliases);
                var convertedDelegates = TryConvertStringToList(delegates);

                if (string.IsNullOrWhiteSpace(email) )
                {
                    _logger.Log("Row with empty email address found in data table.", ESyncLogLevel.Info);
                    continue; // user must have at least an email address
                }

                var emailAddress = new EmailAddress(email);
                var convertedAliasesEmailAddress = convertedAliases.Select(e => new EmailAddress(e)).ToList();
                var convertedDelegatesEmailAddress = convertedDelegates.Select(e => new EmailAddress(e)).ToList();

                if (!emailAddress.IsValid)
                {
                    progress.ReportError($"User with invalid email address {emailAddress.Original} found in data table", false, EEventId.ExcelParsingUsersEmailError);
                    continue;//skip this user
                }

                if (convertedAliasesEmailAddress.Any(e => !e.IsValid))
                {
                    progress.ReportError($"User {emailAddress.Canonical} with invalid alias address {string.Join(",", convertedAliasesEmailAddress.Where(e => !e.IsValid).Select(e => e.Original))} found in data table", false, EEventId.ExcelParsingUsersAliasError);
                }

                if (convertedDelegatesEmailAddress.Any(e => !e.IsValid))
                {
                    progress.ReportError($"User {emailAddress.Canonical} with invalid delegate address {string.Join(",", convertedDelegatesEmailAddress.Where(e => !e.IsValid).Select(e => e.Original))} found in data table", false, EEventId.ExcelParsingUsersDelegateError);
                }

                // addedEmailAddresses only holds users that passed the checks above, so an earlier
                // row that was skipped for an invalid email is not counted as a duplicate.
                if (addedEmailAddresses.Contains(emailAddress))
                {
                    progress.ReportError($"User with the same email {emailAddress.Canonical} in row. Duplicates need to be removed.", true, EEventId.ExcelParsingUsersDuplicateError);
                    break;
                }

                var user = new DataModel.User()
                {
                    InternalId = internalId,
                    PrimaryEmailAddress = emailAddress,
                    Name = name,
                    SsoAccountKey = hasSSO ? sso : null,
                    Password = !hasSSO ? sso : null,
                    PhoneNumber = Common.PhoneNumber.From(phone, _source.DefaultPhoneRegion),
                    IsActive = TryConvertStringToBoolean(active, true),
                    Delegates = convertedDelegatesEmailAddress, 
                    Aliases = convertedAliasesEmailAddress,
                    OrganizationalUnitId = organizationalUnit,
                };

                users.Add(user);
                addedEmailAddresses.Add(emailAddress);
            }

            return users;
        }

        /// <summary>
        /// Checks the file exists, picks a reader by extension (the check ignores case), fills the
        /// result, then adds organizational units. Parsing is given progress from 0.3 to 1.0. The
        /// OU generator comes from the factory registry and runs on whatever was loaded.
        /// </summary>
        private DataModel.SourceResources LoadScimModelFromTabularFile(string filePath, bool hasSSO, ISyncProgress progress)
        {
            var source = new DataModel.SourceResources();

            if (!File.Exists(filePath))
            {
                progress.ReportError("Source file (" + filePath + ") does not exist", true, EEventId.ExcelParsingFileError);
                // A missing file returns an empty result at once, before the OU generator runs.
                return source;
            }

            FileStream fs = null;
            
            try
            {
                var extension = Path.GetExtension(filePath).ToLowerInvariant();

                // The extension match ignores case, and other extensions such as ".txt" load
                // nothing and produce no error here.
                if (extension == ".xlsx")
                {
                    progress.ReportStatus("Loading data from Excel file", EEventId.ExcelParsingExcel);
                    NPOI.XSSF.UserModel.XSSFWorkbook workbook;
                    //Open seperate filestream for NPOI (https://stackoverflow.com/questions/9526505/reading-excel-file-from-seconds-time-with-npoi)
                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // The workbook is read completely from a FileStream opened with
                        // FileShare.ReadWrite, so a file another program still holds open for
                        // writing can be read. The stream is closed before the sheets are
                        // converted.
                        workbook = new NPOI.XSSF.UserModel.XSSFWorkbook(stream, false);
                    }

                    var dataSet = GetDataSetFromWorkBook(workbook);
                    var tables = new List<DataTable>();
                    foreach (DataTable table in dataSet.Tables) tables.Add(table);
                    FillScimCollectionFromTable(source, tables, hasSSO, new SubSyncProgress(progress, 0.3, 1.0)); //update progress based on ~load percentage of total processing time

                }
                else if (extension == ".csv")
                {
                    progress.ReportStatus("Loading data from CSV file", EEventId.ExcelParsingCsv);
                    // A CSV gives a single table, which FillScimCollectionFromTable still sorts
                    // into users or groups by its headers.
                    var table = GetDataTableFromCsv(filePath, true);
                    FillScimCollectionFromTable(source, new List<DataTable> { table }, hasSSO, new SubSyncProgress(progress, 0.3, 1.0));
                }
            }
            finally
            {
                fs?.Close();
            }
            
            // An extension other than .xlsx or .csv reaches this point with an empty source and no
            // error.
            var organizationalUnitGenerator = _factories.Create<ISourceOrgUnitGenerator>(_source, _settings);
            organizationalUnitGenerator.AddOrganizationalUnit(source, progress);
            return source;
        }

        /// <summary>
        /// Blank or whitespace input returns emptyStringAsTrue. Any other input is lowercased and
        /// checked against _trueList, so "Yes" gives true while "no", "2" or "y" give false.
        /// </summary>
        private bool TryConvertStringToBoolean(string stringToConvertToBool, bool emptyStringAsTrue)
        {
            if (!string.IsNullOrWhiteSpace(stringToConvertToBool))
            {
                return (_trueList.Contains(stringToConvertToBool.ToLower()));
            }
            return emptyStringAsTrue;
        }

        /// <summary>
        /// Splits a cell into entries. Commas take priority over semicolons, so "a;b,c" gives "a;b"
        /// and "c". Entries are not trimmed, and empty parts are kept, so "a,,b" gives three
        /// entries. Null or empty input gives an empty list.
        /// </summary>
        private List<string> TryConvertStringToList(string stringToConvert)
        {
            var list = new List<string>();

            if (!string.IsNullOrEmpty(stringToConvert))
            {
                if (stringToConvert.Contains(","))
                {
                    list = stringToConvert.Split(new[] { ',' })?.ToList();
                }
                else if (stringToConvert.Contains(";"))
                {
                    list = stringToConvert.Split(new[] { ';' })?.ToList();
                }
                else
                {
                    list.Add(stringToConvert);
                }
            }

            return list;
        }
    }
}
