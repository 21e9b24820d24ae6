/*
 * Wraps an EPPlusHelper so callers can create, fill, protect, read and save an Excel workbook by
 * sheet name. Each constructor first registers a one-time AssemblyResolve handler that loads
 * requested assemblies from embedded resources. It then either keeps or deletes an existing target
 * file before creating the EPPlusHelper. The sheet-building overloads share CreateSheetCommon for
 * creation and optional password protection, can write a bold title into A1, and pass rows to
 * EPPlusExtensionMethods.AddList; DataTable input is first turned into a list of dictionaries. A
 * second static class maps DateTimeOffset values to UTC DateTime.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.IO;
using OfficeOpenXml;

namespace WELVAVEX.Common.Utilities.Helpers.ExcelHelper
{
    public class ExcelHelper
    {
        /// <summary>
        /// Created once in the constructor and used by every instance method, so all sheet, lock,
        /// read and save calls act on the one workbook it holds.
        /// </summary>
        private readonly EPPlusHelper _epp;
        /// <summary>
        /// Static, so the AssemblyResolve handler is added once for all ExcelHelper instances
        /// rather than once per instance.
        /// </summary>
        private static bool _assemblyResolverRegistered;

        /// <summary>
        /// With loadExisting true the file is passed to EPPlusHelper untouched and with blank
        /// properties; with false an existing file is deleted first, as in the other constructor.
        /// </summary>
        public ExcelHelper(string filename, bool loadExisting)
        {
            // Registered before EPPlusHelper is constructed, so the handler is already in place
            // for any assembly load that construction triggers.
            RegisterAssemblyResolver();

            if (loadExisting)
            {
                _epp = new EPPlusHelper(filename, "", "", "");
                return;
            }

            // A failure from File.Delete, such as a locked file, is rethrown as IOException naming
            // the file.
            if (File.Exists(filename))
                try
                {
                    File.Delete(filename);
                }
                catch
                {
                    throw new IOException("File already exists and could not be deleted: " + filename);
                }

            _epp = new EPPlusHelper(filename, "", "", "");
        }

        public ExcelHelper(string filename, string author = "", string title = "", string subject = "")
        {
            RegisterAssemblyResolver();

            // This constructor always starts from a fresh file. A call with only a filename
            // resolves here, since the bool overload has no default.
            if (File.Exists(filename))
                try
                {
                    File.Delete(filename);
                }
                catch
                {
                    throw new IOException("File already exists and could not be deleted: " + filename);
                }

            _epp = new EPPlusHelper(filename, author, title, subject);
        }

        /// <summary>
        /// The first constructor call adds the handler to the AppDomain; later calls add none.
        /// </summary>
        private static void RegisterAssemblyResolver()
        {
            if (_assemblyResolverRegistered) return;
            _assemblyResolverRegistered = true;
            // The handler looks for an embedded resource named from this assembly's simple name
            // plus the requested assembly's simple name; for example, a request for "Lib,
            // Culture=neutral" from assembly "App.Helpers" looks for "App.Helpers.Lib.dll".
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var resourceName = Assembly.GetExecutingAssembly().FullName.Split(',')[0] +
                          "." + new AssemblyName(args.Name).Name + ".dll";
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    // Returning null when no such resource exists lets the runtime try other
                    // handlers or report the load failure.
                    if (stream == null) return null;
                    var buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    // The resource bytes are loaded as an assembly from memory, not from a file on
                    // disk.
                    return Assembly.Load(buffer);
                }
            };
        }

        public void SetWorkbookProperties(string author = "", string title = "", string subject = "")
        {
            _epp.SetWorkbookProperties(author, title, subject);
        }

        public void CreateSheet(string sheetName, SheetOptions sheetOptions)
        {
            // Only the password is used here; ReplaceUnderscoresInHeaders has no effect because no
            // data is written.
            CreateSheetCommon(sheetName, sheetOptions.SheetPassword);
        }

        public void CreateSheet(string sheetName, string title, SheetOptions sheetOptions )
        {
            var sheet = CreateSheetCommon(sheetName, sheetOptions.SheetPassword);
            AddWorksheetTitle(sheet, title);
        }

        public void CreateSheet<T>(string sheetName, string title, List<T> list, SheetOptions sheetOptions )
        {
            var sheet = CreateSheetCommon(sheetName, sheetOptions.SheetPassword);
            AddWorksheetTitle(sheet, title);
            // The titled overloads pass 1, 2 here, while the untitled ones pass 1, 1; A1 holds the
            // title.
            EPPlusExtensionMethods.AddList(sheet, 1, 2, list, sheetOptions.ReplaceUnderscoresInHeaders);
        }

        /// <summary>
        /// A titled sheet from a list with the default sheet options.
        /// </summary>
        public void CreateSheet<T>(string sheetName, string title, List<T> list)
        {
            // A new SheetOptions means no password and underscore replacement switched on.
            CreateSheet(sheetName, title, list, new SheetOptions());
        }

        public void CreateSheet<T>(string sheetName, List<T> list, SheetOptions sheetOptions)
        {
            EPPlusExtensionMethods.AddList(CreateSheetCommon(sheetName, sheetOptions.SheetPassword), 1, 1, list, sheetOptions.ReplaceUnderscoresInHeaders);
        }

        public void CreateSheet(string sheetName, string title, List<Dictionary<string, object>> list, SheetOptions sheetOptions )
        {
            var sheet = CreateSheetCommon(sheetName, sheetOptions.SheetPassword);
            AddWorksheetTitle(sheet, title);
            EPPlusExtensionMethods.AddList(sheet, 1, 2, list, sheetOptions.ReplaceUnderscoresInHeaders);
        }

        public void CreateSheet(string sheetName, DataTable dataTable, SheetOptions sheetOptions)
        {
            var sheet = CreateSheetCommon(sheetName, sheetOptions.SheetPassword);
            // Each DataRow becomes a dictionary keyed by column name, so DataTable input goes
            // through the same AddList path as dictionary lists.
            var list = ConvertDataTableToList(dataTable);
            EPPlusExtensionMethods.AddList(sheet, 1, 1, list, sheetOptions.ReplaceUnderscoresInHeaders);
        }

        public void CreateSheet(string sheetName, string title, DataTable dataTable, SheetOptions sheetOptions)
        {
            var sheet = CreateSheetCommon(sheetName, sheetOptions.SheetPassword);
            AddWorksheetTitle(sheet, title);
            var list = ConvertDataTableToList(dataTable);
            EPPlusExtensionMethods.AddList(sheet, 1, 2, list, sheetOptions.ReplaceUnderscoresInHeaders);
        }

        public void CreateSheet(string sheetName, List<Dictionary<string, object>> list, SheetOptions sheetOptions)
        {
            EPPlusExtensionMethods.AddList(CreateSheetCommon(sheetName, sheetOptions.SheetPassword), 1, 1, list, sheetOptions.ReplaceUnderscoresInHeaders);
        }

        public void AddRow(string sheetName, List<object> row)
        {
            // An unknown sheet name raises InvalidOperationException carrying the name before
            // anything is written.
            if (!_epp.Worksheets.ContainsKey(sheetName))
                throw new InvalidOperationException("Worksheet name not found: " + sheetName);

            EPPlusExtensionMethods.AddRow(_epp.Worksheets[sheetName], row);
        }

        private ExcelWorksheet CreateSheetCommon(string sheetName, string password)
        {
            var sheet = _epp.CreateSheet(sheetName);
            // A null or empty password leaves the sheet unprotected. Any other password protects
            // the sheet, but users can still filter and sort.
            if (!String.IsNullOrEmpty(password))
            {
                sheet.Protection.IsProtected = true;
                sheet.Protection.SetPassword(password);
                sheet.Protection.AllowAutoFilter = true;
                sheet.Protection.AllowSort = true;
            }

            return sheet;
        }

        private static void AddWorksheetTitle(ExcelWorksheet sheet, string title)
        {
            // Writes bold 14-point text in A1, the same styling that FormatCellAsTitle applies to
            // any chosen cell.
            var titleCell = sheet.Cells["A1"];
            titleCell.Value = title;
            titleCell.Style.Font.Bold = true;
            titleCell.Style.Font.Size = 14;
        }

        public void FormatCellAsTitle(string sheetName, int row, int column)
        {
            if (!_epp.Worksheets.ContainsKey(sheetName))
                throw new InvalidOperationException("Worksheet name not found: " + sheetName);

            // Cells[row, column] takes numbers; for example, row 1, column 1 is A1.
            var cell = _epp.Worksheets[sheetName].Cells[row, column];
            cell.Style.Font.Bold = true;
            cell.Style.Font.Size = 14;
        }

        public void CreateTable(string sheetName, int skipRows)
        {
            if (!_epp.Worksheets.ContainsKey(sheetName))
                throw new InvalidOperationException("Worksheet name not found: " + sheetName);
            EPPlusExtensionMethods.CreateAndFormatTable(_epp.Worksheets[sheetName], skipRows);
        }

        public void DeleteSheet(string sheetName)
        {
            _epp.DeleteSheet(sheetName);
        }

        public void FreezePanes(string sheetName, int row = 3, int column = 1)
        {
            _epp.FreezePanes(sheetName, row, column);
        }

        public void UnFreezePanes(string sheetName)
        {
            _epp.UnFreezePanes(sheetName);
        }

        public void UnlockColumn(string sheetName, int column)
        {
            _epp.UnlockColumn(sheetName, column);
        }

        public void LockColumn(string sheetName, int column)
        {
            _epp.LockColumn(sheetName, column);
        }

        public void UnlockCell(string sheetName, int row, int column)
        {
            // Converts the numbers to an A1-style address, so row 2, column 3 gives C2, then takes
            // the same path as the string overload.
            var cellAddress = GetCellAddress(row, column);
            _epp.UnlockCell(sheetName, cellAddress);
        }

        public void UnlockCell(string sheetName, string cellAddress)
        {
            _epp.UnlockCell(sheetName, cellAddress);
        }

        public void LockCell(string sheetName, int row, int column)
        {
            var cellAddress = GetCellAddress(row, column);
            _epp.LockCell(sheetName, cellAddress);
        }

        public void LockCell(string sheetName, string cellAddress)
        {
            _epp.LockCell(sheetName, cellAddress);
        }

        public List<string> GetWorksheetNames()
        {
           return _epp.GetWorksheetNames();
        }

        /// <summary>
        /// Get a list of the field names on the worksheet
        /// </summary>
        /// <param name="sheetName">Worksheet name</param>
        /// <param name="hasHeaderRow">True if first row contains column names. False if the worksheet does not have a header row</param>
        /// <param name="skipRows">Number of rows to skip at the top of the worksheet</param>
        /// <returns>List of column name strings</returns>
        public List<string> GetColumnNames(string sheetName, bool hasHeaderRow, int skipRows = 0)
        {
            return _epp.GetColumnNames(sheetName, hasHeaderRow, skipRows);
        }

        /// <summary>
        /// ExcelCellAddress builds the letter-number form; for example, row 5, column 28 gives AB5.
        /// </summary>
        public static string GetCellAddress(int row, int column)
        {
            return new ExcelCellAddress(row, column).Address;
        }

        /// <summary>
        /// Get the worksheet dimension object
        /// </summary>
        public WorksheetDimension GetWorksheetDimension(string sheetName)
        {
            return _epp.GetWorksheetDimention(sheetName);
        }

        /// <summary>
        /// Get the list of object with the matching PropertyName in the excel header.
        /// </summary>
        /// <typeparam name="T">The Class/Type to return</typeparam>
        /// <param name="sheetName">Worksheet name</param>
        public IEnumerable<T> GetWorksheetAsObjects<T>(string sheetName) where T : new()
        {
            return _epp.GetTableAsObjects<T>(sheetName);
        }

        public DataTable ExcelToDataTable(string sheetName, ref List<string> errorList, bool hasHeaderRow, int skipRows = 0)
        {
            // errorList is passed by ref, so EPPlusHelper can add to the caller's list or replace
            // it.
            return _epp.ExcelToDataTable(sheetName, ref errorList, hasHeaderRow, skipRows);
        }

        public void Save(string password = null)
        {
            // Null and empty passwords both take the plain Save overload; any other string goes to
            // the password overload.
            if (String.IsNullOrEmpty(password))
            {
                _epp.Save();
            }
            else
            {
                _epp.Save(password);
            }
        }

        public void Launch()
        {
            _epp.Launch();
        }

        public static DataTable ConvertListToDataTable<T>(List<T> items)
        {
            // The table is named after T; for example, List<Order> gives a table named Order.
            var dataTable = new DataTable(typeof(T).Name);
            
            // Only public instance properties become columns, in the order GetProperties returns
            // them; fields are ignored.
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo prop in props)
            {
                // Nullable property types are unwrapped because DataColumn does not accept
                // Nullable<T>, so an int? property becomes an int column.
                dataTable.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }
            foreach (var item in items)
            {
                // Values are read in the order the columns were added, so each array position
                // lines up with its column. An empty list yields a table with columns but no rows.
                var values = new object[props.Length];
                for (var i = 0; i < props.Length; i++)
                {
                    values[i] = props[i].GetValue(item, null);
                }

                dataTable.Rows.Add(values);
            }
            return dataTable;
        }

        /// <summary>
        /// Converts a DataTable to a List{Dictionary{string,object}}
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <returns>List{Dictionary{string,object}}</returns>
        public static List<Dictionary<string, object>> ConvertDataTableToList(DataTable dt)
        {
            var list = new List<Dictionary<string, object>>();

            // Each row gets its own dictionary. Column names are unique within a DataTable, so no
            // key is overwritten. DBNull cells are stored as DBNull.Value, not null. An empty
            // table gives an empty list.
            foreach (DataRow dr in dt.Rows)
            {
                var dict = new Dictionary<string, object>();
                foreach (DataColumn col in dt.Columns)
                {
                    dict[col.ColumnName] = dr[col];
                }
                list.Add(dict);
            }
            return list;
        }
    }

    /// <summary>
    /// ConvertValue extends object, so it can be called as value.ConvertValue() even when value is
    /// a null reference.
    /// </summary>
    public static class ExcelExtensionMethods
    {
        /// <summary>
        /// Converts date values for writing to a worksheet; DateTimeOffset values become their UTC DateTime
        /// </summary>
        /// <param name="value"></param>
        /// <returns>The DateTime value, the UTC DateTime of a DateTimeOffset, or the value unchanged</returns>
        public static object ConvertValue(this object value)
        {
            // Checked first because GetType on null would throw.
            if (value == null) return null;

            var type = value.GetType();
            
            if (type == typeof(DateTime?))
                return ((DateTime?)value).Value;
            // A DateTimeOffset becomes its UTC DateTime; for example, 10:00 at +02:00 becomes
            // 08:00.
            if (type == typeof(DateTimeOffset))
                return ((DateTimeOffset)value).UtcDateTime;
            if (type == typeof(DateTimeOffset?))
                return ((DateTimeOffset?)value).Value.UtcDateTime;

            // Any other value, including a plain DateTime, is returned unchanged.
            return value;
        }
    }
}
